using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueSettingCheckboxItem to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour 
{
	/// <summary>
	/// Setting item base.
	/// </summary>
	public abstract class DialogueSettingCheckboxItemBase : LifeViewMonoBehaviour.DialogueBase
    {
		#region PublicProperties

		/// <summary>
		/// The connected string value.
		/// </summary>
		public string StringValue;

		/// <summary>
		/// The restart message.
		/// </summary>
		public string RestartMessage;

		/// <summary>
		/// The dialogue settings checkbox container base.
		/// </summary>
		public DialogueSettingCheckboxContainerBase Parent = null;

		#endregion

		#region PublicMethods

		/// <summary>
		/// Shows this container and registers all submodules.
		/// </summary>
		/// <param name="facade">The facade to be shown.</param>
		public override void Load(UnityViewProxy facade)
		{
			// The base Show runs first so the facade is available to ShowImplementation.
			base.Load(facade);

			// execute internal helpers
			ShowImplementation();
			refreshIntentButton();
		}
        
		/// <summary>
		/// This is the event trigger method of this checkbox item.
		/// </summary>
		public void OnTrigger()
		{
			// Only the toggle being switched on is reported to the parent, so switching off the
			// previously selected item in a group stores nothing.
			if (null != Parent && UIToggle.current.value)
			{
				Parent.OnItemTrigger(this);
			}
		}

		#endregion
	}
}
