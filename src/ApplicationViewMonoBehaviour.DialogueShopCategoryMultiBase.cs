using System;
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

/// <summary>
/// Used to decouple DialogueShopCategoryMulti to the application visual version.
/// </summary>
public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// Mainly the folder display stuff, basically the same as DialogueShopCategorySingle.
    /// </summary>
    public abstract partial class DialogueShopCategoryMultiBase : DialogueShopCategoryBase
    {
        #region PublicProperties

        /// <summary>
        /// This delegate is called every time the <see cref="ViewProxy.CategoryDefinition"/> is swapped for this component.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        public override event EventHandler<EventArgs> OnCategoryChanged;

        /// <summary>
        /// Contains buttons for each sub category shown.
        /// </summary>
        public GameObject[] SubCategoriesButtons;

        /// <summary>
        /// Contains active markers for each sub category shown.
        /// </summary>
        public GameObject[] SubCategoriesLabels;

        /// <summary>
        /// The first name selects the main category, the second the sub categories.
        /// </summary>
        public string[] SupportedCategoryAssetNames;

        #endregion

        #region Methods

        /// <summary>
        /// Shows this component with data provided by given <see cref="UnityViewProxy"/>.
        /// </summary>
        /// <param name="facade">The facade to be shown.</param>
        public override void Load(UnityViewProxy facade)
        {
            // mainCategory is set by SetData, which therefore has to run before Load.
            this.i18nPlaceholders.SetForPlaceholder(LifeHostBase.Instance.AssetBundles.I18nMainCategory, I18nPlaceholderExtensions.AsI18nKey(mainCategory.i18n, null));

            // The base Show runs before the buttons are mapped to categories.
            base.Load(facade);

            // use buttons and assign events
            for (int i = 0; i < this.SubCategoriesButtons.Length; ++i)
            {
                // hide or assign category
                if (i < this.filteredCategoryDefinitions.Count)
                {
                    var category = this.filteredCategoryDefinitions[i];
                    // Adding a category that is already in the map throws, so Close must clear the
                    // maps before Show runs again.
                    this.categorySelectButtons.Add(category, this.SubCategoriesButtons[i]);
                    // SubCategoriesLabels has to be at least as long as SubCategoriesButtons,
                    // because both are indexed with the same i.
                    this.categoryActiveButtons.Add(category, this.SubCategoriesLabels[i]);

                    var item = this.SubCategoriesButtons[i].GetComponent<DialogueShopCategoryContainerBase>();
                    item.Init(this.Facade);
                    item.InitWithListView(category);
                }
                else
                {
                    // Buttons beyond the number of filtered categories are hidden together with
                    // their markers.
                    UnityUIHelper.SetActive(this.SubCategoriesButtons[i], false);
                    UnityUIHelper.SetActive(this.SubCategoriesLabels[i], false);
                }
            }

            // execute internal helpers
            ShowImplementation();
            refreshAll();
        }

        /// <summary>
        /// Closes this component and releases all resources.
        /// </summary>
        public override void Clear()
        {
            // A pending icon load is cancelled so that its callback cannot touch buttons that are
            // about to be cleared.
            if (null != resourceLoaderJob)
            {
                resourceLoaderJob.Cancel(true);
                resourceLoaderJob = null;
            }

            this.categorySelectButtons.Clear();
            this.categoryActiveButtons.Clear();

            base.Clear();
        }

        /// <summary>
        /// Refreshes all UI elements of this <see cref="DialogueShopCategoryBase"/> implementation.
        /// </summary>
        protected override void C()
        {
            base.C();

            // Icon paths follow the order of visibleCategoryDefinitions, which is also the order
            // handed to onLoadIcon for matching results back.
            var iconPaths = new string[this.visibleCategoryDefinitions.Count];
            int i = 0;
            foreach (var category in this.visibleCategoryDefinitions)
            {
                iconPaths.SetValue(string.Format(this.CategoryIconSmallFormat, category.asset), i++);
            }

            // A snapshot of the category list is passed along so that the callback works with the
            // order used for these paths.
            resourceLoaderJob = this.Facade.ResourceManager.Unity3dAssetBundleFileLoad<UnityEngine.Texture2D>(iconPaths, this.onLoadIcon, new object[] { this.visibleCategoryDefinitions.ToList().AsReadOnly() }, true);
        }

        void onLoadIcon(Dictionary<string, UnityEngine.Texture2D> parameter, object[] customData)
        {
            // The job counts as finished as soon as its callback runs.
            resourceLoaderJob = null;

            var categories = customData[0] as IList<CategoryDefinition>;
            int index = 0;
            // Results are matched to categories by position, so this depends on the result
            // dictionary enumerating in the requested order.
            foreach (var item in parameter)
            {
                if (null == item.Value)
                {
                    // The index still moves forward for an icon that failed to load, so later
                    // icons stay aligned with their categories.
                    ++index;
                    continue;
                }

                var category = categories[index];

                if (this.categorySelectButtons.ContainsKey(category))
                {
                    var uiTextures = this.categorySelectButtons[category].FindComponentsRecursively<UITexture>(true);
                    foreach (var uiTexture in uiTextures)
                    {
                        // The material is removed so that the loaded texture is what gets
                        // displayed.
                        uiTexture.material = null;
                        uiTexture.mainTexture = item.Value;
                        uiTexture.transform.MakePixelPerfect();
                    }
                }

                if (this.categoryActiveButtons.ContainsKey(category))
                {
                    var uiTextures = this.categoryActiveButtons[category].FindComponentsRecursively<UITexture>(true);
                    foreach (var uiTexture in uiTextures)
                    {
                        uiTexture.material = null;
                        uiTexture.mainTexture = item.Value;
                        uiTexture.transform.MakePixelPerfect();
                    }
                }

                ++index;
            }

            // last: refresh active state of buttons
            this.SetActiveCategory(this.activeCategoryDefinition);

            refreshIntentButton();
        }
        
        /// <summary>
        /// Sets visible items from the given categories.
        /// </summary>
        /// <param name="allCategories">All supported categories.</param>
        /// <param name="itemOffers">Items to use for the categories.</param>
        public override void SetData(ICollection<CategoryDefinition> allCategories, ICollection<OfferItem> itemOffers)
        {
            // The first category matching any supported name becomes the main category, and First
            // throws when none match.
            this.mainCategory = allCategories.Where(c => this.SupportedCategoryAssetNames.Contains(c.asset)).First();

            // Only the second supported name selects the sub categories, so at least two supported
            // names are required.
            this.filteredCategoryDefinitions = allCategories.Where(c => this.SupportedCategoryAssetNames[1] == c.asset).ToList();

            base.SetData(this.filteredCategoryDefinitions, itemOffers);
        }

        /// <summary>
        /// Assigns the current active <see cref="CategoryDefinition"/>.
        /// <para>
        /// Falls back to the first shown category if the parameter is not part of the current shown list.
        /// </para>
        /// </summary>
        /// <param name="categoryDefinition">Currently active category definition.</param>
        public override void SetActiveCategory(CategoryDefinition categoryDefinition)
        {
            // A category that is not visible falls back to the first visible one; this throws when
            // no category is visible.
            if (this.visibleCategoryDefinitions.Contains(categoryDefinition))
            {
                base.SetActiveCategory(categoryDefinition);
            }
            else
            {
                base.SetActiveCategory(this.visibleCategoryDefinitions.First());
            }

            // Set states for select buttons
            foreach (var buttonPair in this.categorySelectButtons)
            {
                // The buttons are compared with the requested category, not with the fallback, so
                // when the fallback is used every select button stays visible.
                if (buttonPair.Key == categoryDefinition)
                {
                    UnityUIHelper.SetActive(buttonPair.Value, false);
                }
                else
                {
                    UnityUIHelper.SetActive(buttonPair.Value, true);
                }
            }

            // Set states for marker buttons
            foreach (var buttonPair in this.categoryActiveButtons)
            {
                if (buttonPair.Key == categoryDefinition)
                {
                    UnityUIHelper.SetActive(buttonPair.Value, true);
                }
                else
                {
                    UnityUIHelper.SetActive(buttonPair.Value, false);
                }
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// This format is used to load the category icons.
        /// </summary>
        protected readonly string CategoryIconSmallFormat = LifeHostBase.Instance.AssetBundles.AdminFolderIcon;

        /// <summary>
        /// The source component map.
        /// </summary>
        readonly Dictionary<CategoryDefinition, GameObject> categorySelectButtons = new Dictionary<CategoryDefinition, GameObject>();

        /// <summary>
        /// The source component map.
        /// </summary>
        readonly Dictionary<CategoryDefinition, GameObject> categoryActiveButtons = new Dictionary<CategoryDefinition, GameObject>();

        /// <summary>
        /// The main <see cref="CategoryDefinition"/>.
        /// </summary>
        CategoryDefinition mainCategory;

        /// <summary>
        /// Loading job of the category icons.
        /// </summary>
        Common.Resource.IResourceLoaderJob resourceLoaderJob;

        /// <summary>
        /// Filtered category definitions used the in the list.
        /// </summary>
        IList<CategoryDefinition> filteredCategoryDefinitions;

        /// <summary>
        /// The categories that got a select button, in button order.
        /// </summary>
        ICollection<CategoryDefinition> visibleCategoryDefinitions { get { return this.categorySelectButtons.Keys; } }

        #endregion
    }
}
