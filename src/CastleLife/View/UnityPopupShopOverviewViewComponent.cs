namespace CastleLife.View
{
    using System.Collections.Generic;
    using static ApplicationViewMonoBehaviour;
    using Life.Model;
    using Life.Unity;
    using Life.Unity.View;

    /// <summary>
    /// This is the shop's top-level overview. It passes the shop definition and its categories to
    /// the DialogueShopOverviewBase on the asset root.
    /// </summary>
    public sealed class UnityPopupShopOverviewViewComponent
        : UnityPopupShopViewComponentBase, IUnityPopupShopOverview
    {
        #region Private Fields

        /// <summary>
        /// The showDefinition.
        /// </summary>
        private InherenceDefinition shopDefinition;

        /// <summary>
        /// The offerCategories.
        /// </summary>
        private IEnumerable<CategoryDefinition> categories = null;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityPopupShopOverviewViewComponent"/> class.
        /// </summary>
        /// <param name="mediator">The <see cref="UnityShopMediator"/> instance.</param>
        /// <param name="resourcePath">
        /// If specified use this resource path instead of the default one.
        /// </param>
        /// <param name="shop">The shop definition.</param>
        public UnityPopupShopOverviewViewComponent(UnityShopMediator mediator, string resourcePath, InherenceDefinition shop)
            : base(mediator, mediator.Facade, za.bhw.@in() + resourcePath)
        {
            // The shop definition is fixed at construction, unlike the categories, which arrive
            // through SetData.
            this.shopDefinition = shop;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Sets the <see cref="CategoryDefinition"/>.
        /// </summary>
        /// <param name="categories"></param>
        ///
        /// <seealso cref="IUnityPopupShopOverview.SetData(IEnumerable{CategoryDefinition})"/>
        public void SetData(IEnumerable<CategoryDefinition> categories)
        {
            // SetData only works once. A null categories argument leaves the guard open, so a
            // later call can still set data.
            if (null != this.categories)
            {
                return;
            }

            // The listener is removed both after loading and in Dispose. This covers views that
            // are disposed before their load finishes.
            this.Facade.I18n.AddReplacementListener(this);

            this.categories = categories;

            this.LoadAsset(this.Asset);
        }

        /// <summary>
        /// Remove event listener.
        /// </summary>
        public override void Dispose()
        {
            this.Facade.I18n.RemoveReplacementListener(this);
            base.Dispose();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Sets up the reference.
        /// </summary>
        protected override void OnLoadComplete()
        {
            // hide
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            // fetch
            var overviewProcessor = this.DisplayElement.Collection.GetComponent<DialogueShopOverviewBase>();

            // inject
            overviewProcessor.SetShopDefinition(this.shopDefinition);
            // The root component is used without a null check, so the prefab root must hold a
            // DialogueShopOverviewBase.
            overviewProcessor.SetCategories(this.categories);

            // load
            this.DisplayElement.Content.OnLoadComplete += this.OnReferenceObserver;
            this.DisplayElement.Content.Load(this.Facade);
        }

        /// <summary>
        /// Called when [reference observer].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnReferenceObserver(object sender, System.EventArgs e)
        {
            // unregister
            this.DisplayElement.Content.OnLoadComplete -= this.OnReferenceObserver;

            // show
            this.DisplayElement.SelectCompatibleManager(true);

            this.OnViewShown();
            // The listener is removed only after OnViewShown, so text replacement is still active
            // while the view reports itself shown.
            this.Facade.I18n.RemoveReplacementListener(this);
        }

        #endregion Protected Methods
    }
}
