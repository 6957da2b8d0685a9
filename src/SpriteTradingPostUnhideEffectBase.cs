/*
 * Reveals a reward, either through a coroutine started by Play or at once through ShowImmediate.
 * Play stops any coroutine running on this behaviour first, then initializes the public sprite's
 * GameObject with no arguments before the reveal starts. ShowImmediate hides the hidden sprite by
 * scaling it to zero and shows the reward asset at full size. It also resets the tweener and
 * samples it at 1, which puts the tween in its end state.
 */
using UnityEngine;

using Life.Model;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour
{
  public abstract partial class SpriteTradingPostUnhideEffectBase : MonoBehaviour
  {
    public UISprite SpriteHidden;
    public LifeViewMonoBehaviour.WidgetSpriteBase SpritePublic;
    public UITweener Tweener;
    public string[] RandomSprites;
    public float IncreaseDuration = 5f;
    public float DecreaseDuration = 2f;
    public float MaxRotationPerSecond = 10f;
    public float IncreasePowFactor = 2f;

    public void Play(RewardDefinition.RewardStruct reward)
    {
      Stop();
      UnityGameObjectHelper.Init(SpritePublic.gameObject, new object[0]);
      StartCoroutine(UnhideRoutine(reward));
    }

    public void Stop()
    {
      StopAllCoroutines();
    }

    public void ShowImmediate(RewardDefinition.RewardStruct reward)
    {
      SpriteHidden.transform.localScale = Vector3.zero;
      SpritePublic.transform.localScale = Vector3.one;
      SpritePublic.SetSprite(new string[] { reward.Definition.Asset });
      Tweener.ResetToBeginning();
      Tweener.Sample(1f, true);
    }

    private void Update()
    {
      if (Input.GetKeyUp(KeyCode.T))
      {
        // Releasing T starts a reveal with a null reward.
        Play(null);
      }
    }
  }
}
