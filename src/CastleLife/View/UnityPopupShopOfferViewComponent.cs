namespace CastleLife.View
{
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity;
    using Life.Unity.View;

    /// <summary>
    /// This view shows a single offer. Its processor takes the offer with a null second argument.
    /// </summary>
    public sealed class UnityPopupShopOfferViewComponent
        : UnityPopupShopViewComponentBase, IUnityPopupShopOfferItem
    {
        #region Private Fields

        /// <summary>
        /// The selected offerItemDefinition.
        /// </summary>
        private OfferItem offerItem;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityPopupShopOfferViewComponent"/> class.
        /// </summary>
        /// <param name="mediator">The <see cref="UnityShopMediator"/> instance.</param>
        /// <param name="resourcePath">
        /// If specified use this resource path instead of the default one.
        /// </param>
        public UnityPopupShopOfferViewComponent(UnityShopMediator mediator, string resourcePath)
            : base(mediator, mediator.Facade, za.bhw.@in() + resourcePath)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Sets the <see cref="OfferItem"/> data.
        /// </summary>
        /// <param name="definition">The definition.</param>
        ///
        /// <seealso cref="IUnityPopupShopOfferItem.SetData(OfferItem)"/>
        public void SetData(OfferItem definition)
        {
            // SetData only works once per instance. Later calls are ignored.
            if (null != this.offerItem)
            {
                return;
            }

            this.offerItem = definition;

            this.LoadAsset(this.Asset);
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
            // The reference is marked loaded and kept hidden before the processor gets its data.
            // It becomes visible only in OnReferenceObserver.
            this.DisplayElement.SetActiveInSelf(true);

            // fetch
            var overviewProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptOfferProcessor>(false) as IUnityPromptOfferProcessor;

            // inject
            overviewProcessor.Bind(this.offerItem, null);

            // load
            this.DisplayElement.Content.OnLoadComplete += this.OnReferenceObserver;
            // The handler is attached before Load, so a synchronous load still shows the view.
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
        }

        #endregion Protected Methods
    }
}
