using System;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueSettingCheckboxContainer to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base settings item containing a check box.
    /// </summary>
    public abstract class DialogueSettingCheckboxContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region PublicProperties

        /// <summary>
        /// It is used to fetch the setting value from the local store, typically the setting name used for container and game component.
        /// </summary>
        public Setting SettingItem;

        /// <summary>
        /// Overwrite this assign game self method like resetting game loading meter.
        /// </summary>
        public Action<object, ViewEventArguments> OnTriggerEvent = null;

        #endregion
        
        #region PublicMethods

        /// <summary>
        /// Shows this container and registers all submodules.
        /// </summary>
        /// <param name="facade">The facade to be shown.</param>
        public override void Load(UnityViewProxy facade)
        {
            // Only the base Show runs here; subclasses add their own value loading.
            base.Load(facade);
        }

        // needed method from hierarchy
        internal abstract void OnItemTrigger(DialogueSettingCheckboxItemBase dialogueSettingCheckboxItem);
        
        #endregion
    }
}
