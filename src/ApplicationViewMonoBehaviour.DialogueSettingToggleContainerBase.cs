using System;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueSettingToggleContainer to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Base settings item containing a checkbox or a two-state switch.
    /// </summary>
    public abstract class DialogueSettingToggleContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region PublicProperties

        /// <summary>
        /// It is used to fetch the setting value from the local store, typically the setting name used for container and game component.
        /// </summary>
        public Setting SettingItem;

        /// <summary>
        /// Assign game self methods, e.g reset game loading meter.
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
            // The base Show runs first so that Facade is set before the settings are read.
            base.Load(facade);

            // Every toggle below this object takes the same stored value, which must be a bool or
            // the cast throws.
            UnityGameObjectHelper.Call<UIToggle>(gameObject, component => component.value = (bool)this.Facade.SettingManager.Get(this.SettingItem), true);

            ShowImplementation();
            refreshIntentButton();
        }

        /// <summary>
        /// This is the event trigger method of this toggle.
        /// </summary>
        public void OnTrigger()
        {
            // Store new setting value to local store.
            Facade.SettingManager.Set(this.SettingItem, UIToggle.current.value);
        }

        #endregion
    }
}
