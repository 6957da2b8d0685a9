namespace CastleLife.View
{
    using System.Collections.Generic;
    using System.Linq;
    using Life.Model;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using Life.Unity.View;
    using static LifeViewMonoBehaviour;

    /// <summary>
    /// This view shows one shop category with its offers. Payment products that arrive before the
    /// asset is set up are held back and handed on during OnSetupReference.
    /// </summary>
    public sealed class UnityPopupShopCategoryViewComponent
        : UnityPopupShopViewComponentBase, IUnityPopupShopOfferCategories
    {
        #region Private Fields

        /// <summary>
        /// The activeCategoryDefinition.
        /// </summary>
        private CategoryDefinition activeCategoryDefinition;

        /// <summary>
        /// The categoryDefinitions.
        /// </summary>
        private ICollection<CategoryDefinition> categoryDefinitions;

        /// <summary>
        /// The offerItems.
        /// </summary>
        private ICollection<OfferItem> offerItems;

        /// <summary>
        /// The highlight offer definitions
        /// </summary>
        private ICollection<global::Life.Model.OfferDefinition> highlightOfferDefinitions;

        /// <summary>
        /// The pendingProducts.
        /// </summary>
        private IEnumerable<PaymentProduct> pendingPaymentProducts;

        /// <summary>
        /// The offerCategoriesProcessor.
        /// </summary>
        private IUnityShopOfferCategoriesProcessor offerCategoriesProcessor;

        /// <summary>
        /// The productsProcessor.
        /// </summary>
        private IUnityShopPaymentProductsProcessor paymentProductsProcessor;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityPopupShopCategoryViewComponent"/> class.
        /// </summary>
        /// <param name="mediator">The <see cref="UnityShopMediator"/> instance.</param>
        /// <param name="resourcePath">
        /// If specified use this resource path instead of the default one.
        /// </param>
        public UnityPopupShopCategoryViewComponent(UnityShopMediator mediator, string resourcePath)
            : base(mediator, mediator.Facade, za.bhw.@in() + resourcePath)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Sets the category data.
        /// </summary>
        /// <param name="offerItemCategoryView">The active category.</param>
        /// <param name="allCategories">All categories.</param>
        /// <param name="allOffers">All offers.</param>
        /// <param name="highlightDefinitions">The offers to highlight.</param>
        public void SetData(
            CategoryDefinition offerItemCategoryView,
            ICollection<CategoryDefinition> allCategories,
            ICollection<OfferItem> allOffers,
            ICollection<global::Life.Model.OfferDefinition> highlightDefinitions = null)
        {
            // SetData only works once per instance. Later calls are ignored, even if they carry
            // different offers.
            if (null != this.offerItems)
            {
                return;
            }

            this.offerItems = allOffers;
            this.activeCategoryDefinition = offerItemCategoryView;
            this.categoryDefinitions = allCategories;
            this.highlightOfferDefinitions = highlightDefinitions;
            // Clearing here drops any products from a previous setup, so only products that arrive
            // after SetData are replayed.
            this.pendingPaymentProducts = null;

            // The replacement listener stays registered until loading finishes; see
            // OnReferenceLoadComplete.
            this.I18n.AddReplacementListener(this);
            this.LoadAsset(this.Asset);
        }

        /// <summary>
        /// Processs the what purchased products.
        /// </summary>
        /// <param name="products">The products.</param>
        public void ProcessPaymentProducts(IEnumerable<PaymentProduct> products)
        {
            // If products come before the processor is fetched, only the latest batch is kept. An
            // earlier unprocessed batch is replaced.
            if (null != this.paymentProductsProcessor)
            {
                this.paymentProductsProcessor.ProcessPaymentProducts(products);
            }
            else
            {
                this.pendingPaymentProducts = products;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Sets up the reference.
        /// </summary>
        protected override void OnLoadComplete()
        {
            // fetch
            this.offerCategoriesProcessor =
                this.DisplayElement.GetComponentInWindowGameObject<IUnityShopOfferCategoriesProcessor>(false) as IUnityShopOfferCategoriesProcessor;

            // The processors are used without null checks, so the prefab must contain both
            // components.
            this.paymentProductsProcessor =
                this.DisplayElement.GetComponentInWindowGameObject<IUnityShopPaymentProductsProcessor>(false) as IUnityShopPaymentProductsProcessor;

            // bind
            this.offerCategoriesProcessor.SetData(this.categoryDefinitions, this.offerItems);

            // bind current if present
            if (null != this.activeCategoryDefinition)
            {
                // Highlights are only applied together with an active category. A view without a
                // category ignores highlightDefinitions.
                this.offerCategoriesProcessor.SetActiveCategory(this.activeCategoryDefinition);
                this.offerCategoriesProcessor.SetHighlightOffers(this.highlightOfferDefinitions);
            }

            // pending products
            if (null != this.pendingPaymentProducts)
            {
                // Held products are replayed once, then cleared so they are never processed twice.
                this.paymentProductsProcessor.ProcessPaymentProducts(this.pendingPaymentProducts);
                this.pendingPaymentProducts = null;
            }

            // event
            this.offerCategoriesProcessor.OnCategoryChanged += this.OnCategoryChanged;

            // hide
            this.DisplayElement.SelectCompatibleManager(false);

            // load
            this.DisplayElement.SetActiveInSelf(true);
            // Both handlers are attached before Load, so a load that finishes synchronously still
            // triggers them.
            this.DisplayElement.Content.OnPreloadComplete += this.OnReferenceLoadPreComplete;
            this.DisplayElement.Content.OnLoadComplete += this.OnReferenceLoadComplete;
            this.DisplayElement.Content.Load(this.Facade);
        }

        /// <summary>
        /// Called when [reference load pre complete].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnReferenceLoadPreComplete(object sender, System.EventArgs e)
        {
            // Back buttons are shown only when this view is top of a stack. It was pushed before
            // loading, so it is normally on top at this point.
            this.DisplayElement.Content.OnPreloadComplete -= this.OnReferenceLoadPreComplete;

            // find visible buttons
            var buttonBehaviours = UnityComponentHelper.FindComponentsRecursively<ButtonCustomEventBase>(this.DisplayElement.Collection, true);
            var relevantBehaviours = buttonBehaviours.Where(x => x.OnClickEvent == ViewEventAction.Back);

            // The cast assumes the parent mediator is a UnityShopMediator; anything else throws
            // here.
            bool isTop = (this.ParentMediator as UnityShopMediator).IsTopOfStack(this);

            foreach (var eachButton in relevantBehaviours)
            {
                eachButton.gameObject.SetActive(
                    isTop);
            }
        }

        /// <summary>
        /// Called when [reference load complete].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnReferenceLoadComplete(object sender, System.EventArgs e)
        {
            // unregister
            this.DisplayElement.Content.OnLoadComplete -= this.OnReferenceLoadComplete;

            // show
            this.DisplayElement.SelectCompatibleManager(true);
            // The replacement listener is removed once loading finishes, so text replacements only
            // apply during loading.
            this.I18n.RemoveReplacementListener(this);

            this.OnViewShown();
        }

        /// <summary>
        /// Called when [category changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCategoryChanged(object sender, System.EventArgs e)
        {
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Remove event listener.
        /// </summary>
        public override void Dispose()
        {
            // This is null if the view is disposed before OnSetupReference ran, which the check
            // here allows for.
            if (null != this.offerCategoriesProcessor)
            {
                this.offerCategoriesProcessor.OnCategoryChanged -= this.OnCategoryChanged;
            }

            base.Dispose();
        }

        #endregion Private Methods
    }
}
