using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueSettingCheckboxContainer to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base container for setting items, which hold a string value.
    /// </summary>
    public abstract class DialogueSettingCheckboxStringContainerBase : DialogueSettingCheckboxContainerBase
    {
		/// <summary>
		/// Reference this label to show the restart need after changing the language.
		/// </summary>
		public UILabel LabelRestart;

		/// <summary>
		/// Shows this container and registers all submodules.
		/// </summary>
		/// <param name="facade">The facade to be shown.</param>
		public override void Load(UnityViewProxy facade)
		{
			base.Load(facade);

			// The stored setting must be a string, or this cast throws.
			string settingValue = (string)this.Facade.SettingManager.Get(this.SettingItem);
			// Only the item whose StringValue equals the stored value is checked; all others are
			// unchecked, and a null stored value matches only an item with a null StringValue.
			UnityGameObjectHelper.Call<DialogueSettingCheckboxItemBase>(gameObject, component => component.GetComponent<UIToggle>().value = string.Equals(component.StringValue, settingValue), true);

			// Toggle states are set before ShowImplementation so it sees the current selection.
			ShowImplementation();
			refreshIntentButton();
		}

		/// <summary>
		/// The item's value is stored before the restart message is updated.
		/// </summary>
		internal override void OnItemTrigger(DialogueSettingCheckboxItemBase dialogueSettingCheckboxItem)
		{
			// Store new setting value to local store.
			this.Facade.SettingManager.Set(SettingItem, dialogueSettingCheckboxItem.StringValue);

			// Check language changing an inform about restart.
			this.ShowRestartMessage(dialogueSettingCheckboxItem.StringValue, dialogueSettingCheckboxItem.RestartMessage);
		}

		/// <summary>
		/// Only the first two characters of the chosen value are compared with the current
		/// language, so the value must be at least two characters long or Substring throws.
		/// </summary>
		void ShowRestartMessage(string newLanguage, string restartMessage)
        {
			// Without an assigned restart label the setting is still stored, but no message is
			// shown.
			if (null != LabelRestart)
            {
				// reset restart message if old language is chosen.
				if (this.Facade.I18n.Lang == newLanguage.Substring(0,2))
				{
					// Choosing the running language again clears the restart notice.
					LabelRestart.text = string.Empty;
				}
				else
				{
					LabelRestart.text = restartMessage;
				}
			}
		}
	}
}
