using System;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;

/// <summary>
/// Used to decouple DialogueShopCategoryContainerBase to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Component for a shop category entry.
    /// </summary>
    public abstract class DialogueShopCategoryContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region Public properties

        /// <summary>
        /// <see cref="CategoryDefinition"/> this component is showing.
        /// </summary>
        public CategoryDefinition categoryDefinition { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows this component.
        /// </summary>
        /// <param name="facade">The facade to use.</param>
        public override void Load(UnityViewProxy facade)
        {
            base.Load(facade);
            
            // execute internal helpers
            ShowImplementation();
            refreshIntentButton();
        }

        internal void InitWithListView(CategoryDefinition listViewItem)
        {
            this.categoryDefinition = listViewItem;

            // The category's own i18n key is supplied as the first argument before the sub
            // placeholders are resolved.
            i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.I18nArg1, I18nPlaceholderExtensions.AsI18nKey(listViewItem.i18n, null));

            i18nPlaceholders.Add(this.GetI18nPlaceholders(listViewItem));
        }

        /// <summary>
        /// Only the object parameter is assigned; the onTriggerEvent argument is not used here.
        /// </summary>
        internal void SetEventHandler(object objectParameter, Action<object, ViewEventArguments> onTriggerEvent)
        {
            var buttonCustomEvent = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true);
            if (null != buttonCustomEvent)
            {
                buttonCustomEvent.ObjectParameter = objectParameter;
            }
        }

        #endregion
    }
}
