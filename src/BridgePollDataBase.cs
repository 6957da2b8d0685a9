/*
 * Keeps a PollData object in step with a toggle group and a text input. The toggle index becomes
 * the selection and the input text becomes the message. SetData binds the target and copies the
 * current widget values at once. After that, toggle events, per-character validation and the
 * value-changed handler push updates, and each of them does nothing until SetData has been called.
 */
using UnityEngine;

using CastleLife.View;

public partial class ApplicationViewMonoBehaviour
{
  public abstract class BridgePollDataBase : MonoBehaviour
  {
    public LifeViewMonoBehaviour.WidgetToggleGroupBase PollToggle;
    public UIInput FeedbackLabel;

    private PollData data;

    private void Awake()
    {
      PollToggle.StateChangeEvent += HandlePollToggleStateChanged;
      FeedbackLabel.onValidate += ValidateFeedback;
    }

    public void SetData(PollData pollData)
    {
      data = pollData;
      data.setMessage(FeedbackLabel.value);
      data.setSelection(PollToggle.InternalValue);
    }

    private void HandlePollToggleStateChanged(string toggleName, int index)
    {
      if (data != null)
      {
        data.setSelection(index);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public void HandleFeedbackValueChanged()
    {
      if (data != null)
      {
        data.setMessage(UIInput.current.value);
      }
    }

    /// <summary>
    /// Runs as the input's character validator. It forwards the text it receives to the poll and
    /// returns the added character unchanged, so it never alters what is typed.
    /// </summary>
    private char ValidateFeedback(string text, int charIndex, char addedChar)
    {
      if (data != null)
      {
        data.setMessage(text);
      }
      return addedChar;
    }
  }
}
