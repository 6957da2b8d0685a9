namespace CastleLife.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CastleLife.Model.Behaviour;
    using global::Common.Mvc;
    using global::Common.Utility;
    using Life;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Common.Tree;
    using Life.Unity.Model;
    using Life.Unity.View;

    /// <summary>
    /// Castle Life Implementation of <see cref="UnityMediator{UnityShopMediator}"/> for storing <see cref="IUnityPopupShop"/> isntances.
    /// </summary>
    public sealed class UnityShopMediator
        : UnityMediator<UnityShopMediator>
    {
        #region Private Fields

        /// <summary>
        /// The overviewComponentDelegate.
        /// </summary>
        private readonly Func<UnityShopMediator, string, InherenceDefinition, IUnityPopupShopOverview> overviewComponentDelegate = null;

        /// <summary>
        /// The categoryComponentDelegate.
        /// </summary>
        private readonly Func<UnityShopMediator, string, IUnityPopupShopOfferCategories> categoryComponentDelegate = null;

        /// <summary>
        /// The offerComponentDelegate.
        /// </summary>
        private readonly Func<UnityShopMediator, string, IUnityPopupShopOfferItem> offerComponentDelegate = null;

        /// <summary>
        /// The behaviourDelegate.
        /// </summary>
        private readonly Func<UIShopBehaviourBase> behaviourDelegate = null;

        /// <summary>
        /// A flag that blocks the creation of further shop view components until it is reset.
        /// </summary>
        private bool viewComponentInProgress = false;

        /// <summary>
        /// Occupied categoryDefinitions by an <see cref="InherenceShop"/>
        /// </summary>
        private Dictionary<InherenceDefinition, List<CategoryDefinition>> selectedCategoryIndexs = null;

        /// <summary>
        /// The behaviour trees by shop definition.
        /// </summary>
        private readonly Dictionary<InherenceDefinition, QueuedTreeExecuter> trees = new Dictionary<InherenceDefinition, QueuedTreeExecuter>();

        /// <summary>
        /// The view component stacks by shop definition.
        /// </summary>
        private readonly Dictionary<InherenceDefinition, Stack<IUnityPopupShop>> stacks = new Dictionary<InherenceDefinition, Stack<IUnityPopupShop>>();

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityShopMediator"/> class. 
        /// </summary>
        public UnityShopMediator(
            Func<UnityShopMediator, string, InherenceDefinition, IUnityPopupShopOverview> overviewDelegate,
            Func<UnityShopMediator, string, IUnityPopupShopOfferCategories> categoryDelegate,
            Func<UnityShopMediator, string, IUnityPopupShopOfferItem> offerDelegate,
            Func<UIShopBehaviourBase> behaviourDelegate)
        {
            // The four factories are stored without a null check, so a missing one only fails
            // later when a view or tree is first built.
            this.overviewComponentDelegate = overviewDelegate;
            this.categoryComponentDelegate = categoryDelegate;
            this.offerComponentDelegate = offerDelegate;
            this.behaviourDelegate = behaviourDelegate;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the selectedCategoryIndexs.
        /// </summary>
        public Dictionary<InherenceDefinition, List<CategoryDefinition>> SelectedCategoryIndexs
        {
            get
            {
                // This is null before OnRegister and again after OnRemove, so callers outside
                // that window must not dereference it.
                return selectedCategoryIndexs;
            }

            private set
            {
                this.selectedCategoryIndexs = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override void RegisterNotificationInterests()
        {
            // The mediator only hears these five notifications. Shop events go to a single tree
            // and the rest are broadcast to every shop's tree.
            base.GetView().RegisterMediator(
                this,
                new string[]
                {
                    UnityShopEventNotification.ID,
                    OfferCreatedNotification.ID,
                    OfferUpdatedNotification.ID,
                    PaymentRetrievedNotification.ID,
                    PaymentPurchasedNotification.ID,
                });
        }

        /// <summary>
        /// Notify observers about specified notification.
        /// </summary>
        ///
        /// <param name="notification">
        /// The notification.
        /// </param>
        ///
        /// <seealso cref="IViewNotifier.Notify(IViewNotification)"/>
        public override void HandleNotification(IViewNotification notification)
        {
            if (notification.GetID() == UnityShopEventNotification.ID)
            {
                // A UnityShopEventNotification without a shop definition, or with one that has no
                // tree, is dropped without an error.
                UnityShopEventNotification eventNotification = notification as UnityShopEventNotification;

                if (null != eventNotification.ShopDefinition &&
                    this.trees.ContainsKey(eventNotification.ShopDefinition))
                {
                    this.trees[eventNotification.ShopDefinition].ExecTree(
                        new ViewEventArguments(eventNotification.Event, eventNotification.Parameter, eventNotification.ObjectParameters));
                }
            }
            else
            {
                // One NotificationEvent instance is shared by all trees, so a tree must not change
                // it while handling it.
                var nEvent = new NotificationEvent { Notification = notification };

                foreach (var t in this.trees.Values)
                {
                    t.ExecTree(nEvent);
                }
            }
        }

        /// <summary>
        /// Initializes this Mediator.
        /// </summary>
        public override void OnRegister()
        {
            // Every shop definition gets an entry with a null category list. Readers must
            // therefore handle both a present key and a null value.
            this.SelectedCategoryIndexs = new Dictionary<global::Life.Model.InherenceDefinition, List<global::Life.Model.CategoryDefinition>>();
            IEnumerable<InherenceDefinition> definitions =
               this.Facade.c().Inherences.Entries;

            // Only definitions whose Family is InherenceShop get a tree, a view stack and a
            // category entry. Calls for any other definition are ignored by the ContainsKey
            // checks.
            foreach (var inherenceDefinition in definitions.Where(InherenceShopDefinitions))
            {
                // A fresh behaviour is built for each shop, so trees never share behaviour state.
                var te = this.behaviourDelegate();
                te.A(this);
                te.A(inherenceDefinition);

                // The finished-tick callback lets the queued executer run input that arrived while
                // it was still busy.
                this.trees.Add(inherenceDefinition, new QueuedTreeExecuter(new TreeExecuter(te.CreateBehaviour()), OnTreeExecuterTickFinished));
                this.stacks.Add(inherenceDefinition, new Stack<IUnityPopupShop>());
                this.SelectedCategoryIndexs.Add(inherenceDefinition, null);
            }

            // This runs after every shop is registered, so nothing is notified before the trees
            // exist.
            this.Loaded();
        }

        /// <summary>
        /// Finalizes this Mediator.
        /// </summary>
        public override void OnRemove()
        {
            // Pushed views are disposed and the stacks are cleared here. Any call that reaches
            // SelectedCategoryIndexs after this gets null.
            this.SelectedCategoryIndexs.Clear();
            this.SelectedCategoryIndexs = null;
            this.trees.Clear();

            foreach (var shop in this.stacks.Keys.ToList())
            {
                this.CleanupStack(shop);
            }

            this.stacks.Clear();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Forward a view event to the inherence shop mediator.
        /// </summary>
        /// <remarks>
        /// A view event is usually forwared by <see cref="IUnityPopupShop"/> instances.
        /// </remarks>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Life.Unity.Model.ViewEventArguments"/> instance.</param>
        private void OnViewComponentEvent(object sender, ViewEventArguments e)
        {
            // The sender is found by searching every stack. A sender that is not an
            // IUnityPopupShop becomes null and matches no stack, so its event is dropped.
            IEnumerable<KeyValuePair<InherenceDefinition, Stack<IUnityPopupShop>>> activeStacks = this.stacks.Where(x => x.Value.Contains(sender as IUnityPopupShop));
            // The original object parameters are wrapped as the single element of a new array.
            // Tree handlers must unwrap one extra level.
            var args = new ViewEventArguments(e.Action, e.Parameter, new object[] { e.ObjectParameters });

            foreach (var pair in activeStacks)
            {
                if (this.trees.ContainsKey(pair.Key))
                {
                    this.trees[pair.Key].ExecTree(args);
                    // Only the first matching shop's tree is ticked, even if the same view sits in
                    // several stacks.
                    break;
                }
            }
        }

        /// <summary>
        /// Executes viwe events on the trees if any is pending.
        /// </summary>
        /// <param name="tree">
        /// The tree.
        /// </param>
        private void OnTreeExecuterTickFinished(QueuedTreeExecuter tree)
        {
            // Queued work is only drained once the tree has fully stopped executing. This keeps
            // ticks from running inside one another.
            if (tree.IsActive)
            {
                if (!tree.IsQueueEmpty)
                {
                    tree.Exec();
                }
            }
        }

        /// <summary>
        /// Shows the overview for the specified shop.
        /// </summary>
        /// <param name="offerCategories">The offer categories.</param>
        /// <param name="shop">The shop.</param>
        /// <param name="resourcePath">The resource path.</param>
        internal void ShowOverview(IEnumerable<CategoryDefinition> offerCategories, InherenceDefinition shop, string resourcePath)
        {
            // While a view is being created, further ShowOverview, ShowCategoryOffers and
            // ShowOfferPurchase calls are ignored, not queued. The flag stays set until
            // ResetViewInProgress is called.
            if (this.viewComponentInProgress)
            {
                return;
            }

            // The flag is set even when the shop has no stack, so an unknown shop blocks all view
            // creation until reset.
            this.viewComponentInProgress = true;

            if (this.stacks.ContainsKey(shop))
            {
                IUnityPopupShopOverview overview = this.overviewComponentDelegate(this, resourcePath, shop);
                // The view is pushed and its delegate registered before SetData. This means
                // IsTopOfStack and event routing already see it while its asset loads.
                this.stacks[shop].Push(overview);

                ((this.stacks[shop].Peek() as UnityPopupShopViewComponentBase))
                    .OnEvent += this.OnViewComponentEvent;

                overview.SetData(offerCategories);
            }
        }

        /// <summary>
        /// Shows the offers for the specified category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="shopCategories">The shop categories.</param>
        /// <param name="allOffers">All offers.</param>
        /// <param name="shop">The shop.</param>
        /// <param name="overridePath">The overrridePath.</param>
        internal void ShowCategoryOffers(
                    CategoryDefinition category,
                    ICollection<CategoryDefinition> shopCategories,
                    ICollection<OfferItem> allOffers,
                    InherenceDefinition shop,
                    string overridePath,
                    ICollection<global::Life.Model.OfferDefinition> highlightDefinitions = null)
        {
            // Calls made while a view is being created are dropped; see ShowOverview.
            if (this.viewComponentInProgress)
            {
                return;
            }

            this.viewComponentInProgress = true;

            if (this.stacks.ContainsKey(shop))
            {
                var overview =
                    this.categoryComponentDelegate(this, overridePath);

                this.stacks[shop].Push(overview);

                ((this.stacks[shop].Peek() as UnityPopupShopViewComponentBase))
                    .OnEvent += this.OnViewComponentEvent;

                // highlightDefinitions may be null, and the category view applies it only when a
                // category is active.
                overview.SetData(category, shopCategories, allOffers, highlightDefinitions);
            }
        }

        /// <summary>
        /// Shows the purchase for the specified offer.
        /// </summary>
        /// <param name="offerItem">The offer item.</param>
        /// <param name="shop">The shop.</param>
        /// <param name="overridePath">The override path.</param>
        internal void ShowOfferPurchase(OfferItem offerItem, InherenceDefinition shop, string overridePath)
        {
            // Calls made while a view is being created are dropped; see ShowOverview.
            if (this.viewComponentInProgress)
            {
                return;
            }

            this.viewComponentInProgress = true;

            if (this.stacks.ContainsKey(shop))
            {
                var offerOview =
                    this.offerComponentDelegate(this, overridePath);

                this.stacks[shop].Push(offerOview);

                ((this.stacks[shop].Peek() as UnityPopupShopViewComponentBase))
                    .OnEvent += this.OnViewComponentEvent;

                offerOview.SetData(offerItem);
            }
        }

        /// <summary>
        /// Buys the item.
        /// </summary>
        /// <param name="offerItem">The offer item.</param>
        /// <param name="sender">The sender.</param>
        internal void BuyItem(OfferItem offerItem, object sender)
        {
            // A shop is matched by equality with the sender, so the sender must be the shop's
            // definition. SingleOrDefault throws if more than one key is equal to it.
            var key = this.trees.Keys.SingleOrDefault(x => x.Equals(sender));

            if (null == key)
            {
                return;
            }

            var tree = this.trees[key];

            // Offers with a positive quantity get a confirmation prompt first. A quantity of zero
            // or less buys at once.
            if (0 < offerItem.C())
            {
                var argsContent = new I18nPlaceholders();
                argsContent.Add(za.bhw.gF(), this.Facade.I18n.GetValue(offerItem.e().B().LocalizationTag));
                argsContent.Add(za.bhw.JJ(), offerItem.C());

                var promptContent = new I18nPlaceholders();
                promptContent.Add(za.bhw.IN(), this.Facade.I18n.Format(za.bhw.Jj(), argsContent));
                promptContent.Add(za.bhw.IO(), this.Facade.I18n.Format(za.bhw.JK(), argsContent));
                promptContent.Add(za.bhw.IW(), this.Facade.I18n.GetValue(za.bhw.fm()));
                promptContent.Add(za.bhw.IP(), this.Facade.I18n.GetValue(za.bhw.fN()));

                var args = new UnityOpenPromptNotification(
                    new UnityPromptSimpleViewComponent(
                        this,
                        this.Facade,
                        za.bhw.Iu(),
                        null,
                        promptContent,
                        (s, e) =>
                        {
                            // Any outcome other than Apply, including dismissing the prompt, sends
                            // Back to the tree.
                            if (e.Action == ViewEventAction.Apply)
                            {
                                tree.ExecTree(new ViewEventArguments(ViewEventAction.Buy, string.Empty, offerItem));
                            }
                            else
                            {
                                tree.ExecTree(new ViewEventArguments(ViewEventAction.Back, string.Empty, offerItem));
                            }
                        }),
                    null,
                    null);

                this.GetView().NotifyObservers(args);
            }
            else
            {
                tree.ExecTree(new ViewEventArguments(ViewEventAction.Buy, string.Empty, offerItem));
            }
        }

        /// <summary>
        /// Processes the pending payment products in the active category.
        /// </summary>
        /// <param name="products">The products.</param>
        /// <param name="shopDefinition">The shop definition.</param>
        internal void ProcessPendingPaymentProducts(IEnumerable<global::Life.Model.PaymentProduct> products, InherenceDefinition shopDefinition)
        {
            // Products for a shop with no stack or an empty stack are dropped. They are also
            // dropped when the top view is not a category view.
            Stack<IUnityPopupShop> viewStack;

            if (this.stacks.TryGetValue(shopDefinition, out viewStack))
            {
                if (0 < viewStack.Count)
                {
                    var categoriesProcessor = this.stacks[shopDefinition].Peek() as UnityPopupShopCategoryViewComponent;

                    if (null != categoriesProcessor)
                    {
                        categoriesProcessor.ProcessPaymentProducts(products);
                    }
                }
            }
        }

        /// <summary>
        /// Goes back.
        /// </summary>
        /// <param name="shop">The shop.</param>
        internal void GoBack(InherenceDefinition shop)
        {
            // Going back is refused while a view is being created, so a half-built view is never
            // popped.
            if (this.viewComponentInProgress)
            {
                return;
            }

            if (this.stacks.ContainsKey(shop))
            {
                var stack = this.stacks[shop];

                if (stack.Count > 0)
                {
                    (stack.Pop() as UnityPopupShopViewComponentBase).Dispose();
                }

                // When the last view is popped, CleanupStack finds nothing left to dispose. The
                // stack entry itself is kept, so the shop can be opened again.
                if (stack.Count == 0)
                {
                    this.CleanupStack(shop);
                }
            }
        }

        /// <summary>
        /// Check if this instance is top of stack.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>Returns true if the <paramref name="instance"/> is top of stack.</returns>
        internal bool IsTopOfStack(IUnityPopupShop instance)
        {
            foreach (var pair in this.stacks)
            {
                // This returns true if the instance is on top of any shop's stack, not only its
                // own shop's.
                if (false == CollectionHelper.Previous(pair.Value, instance))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Cleanups the stack.
        /// </summary>
        /// <param name="shop">The shop whose stack is removed.</param>
        internal void CleanupStack(InherenceDefinition shop)
        {
            // The loop disposes views from the top down, leaving an empty stack that is still
            // registered for the shop.
            if (this.stacks.ContainsKey(shop))
            {
                var stack = this.stacks[shop];

                while (stack.Count > 0)
                {
                    (stack.Pop() as UnityPopupShopViewComponentBase).Dispose();
                }
            }
        }

        /// <summary>
        /// Closes every shop view and asks for the market place.
        /// </summary>
        internal void CloseAndMarketPlace()
        {
            foreach (var shop in this.stacks.Keys)
            {
                this.CleanupStack(shop);
            }

            this.GetView().NotifyObservers(new UnityOpenMarketPlaceNotification());
        }

        /// <summary>
        /// Reset the mediator so shop view components can be created again.
        /// </summary>
        internal void ResetViewInProgress()
        {
            // The owner must call this once a view has finished being built. Until then, every
            // Show and GoBack call is ignored.
            this.viewComponentInProgress = false;
        }

        /// <summary>
        /// Check if a definition belongs to an <see cref="InherenceShop"/>.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private static bool InherenceShopDefinitions(InherenceDefinition x)
        {
            return x.Family == Family.InherenceShop;
        }

        #endregion Private Methods
    }
}
