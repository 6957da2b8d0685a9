/*
 * Shop category dialogue that lays out offers in a grid, shows the ones of the active category,
 * highlights chosen offers and binds payment products to offers. SetData, SetActiveCategory and
 * SetHighlightOffers supply the data; A then stores pool prefabs (Setup), builds or reuses a view
 * for every offer of every requested category (Prompt) and binds known payment products. C shows
 * only the active category, binds payments again and sets up icon containers whose loading was
 * deferred. ProcessPaymentProducts may arrive at any time and rebinds at once. B hides the cached
 * views and empties the per-opening maps, while gridItemCache keeps views across openings.
 */
using CastleLife.View;
using Common;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour {
    public abstract partial class DialogueShopCategoryBase : LifeViewMonoBehaviour.DialogueBase, IUnityShopOfferCategoriesProcessor, IUnityShopPaymentProductsProcessor {
    #region FIELDS
        public UIRepositionGrid OfferItemsGrid = null;
        public UIScrollView OfferItemsPanel = null;
        public int ThumbnailsLoadChunkSize;

        /// <summary>
        /// Zero or less turns off direct preparation of decorative icons, so every offer built
        /// fresh gets queued in pendingOfferItems; see the trace in Prompt.
        /// </summary>
        public int ThumbnailsPreloadCount = 0;

        /// <summary>
        /// Read by ApplyCategory to pick the shown offers and by Prompt to decide which offers are
        /// prepared directly.
        /// </summary>
        protected CategoryDefinition activeCategoryDefinition = null;
        /// <summary>
        /// Null means nothing is highlighted.
        /// </summary>
        protected ICollection<OfferDefinition> highlightOffers = null; 

        /// <summary>
        /// Must be set through SetData before A runs, since the category filter and ApplyCategory
        /// enumerate it.
        /// </summary>
        protected ICollection<OfferItem> unfilteredOfferItems = null;
        /// <summary>
        /// Stays null until ProcessPaymentProducts; Payment and the product lookup both treat null
        /// as no products.
        /// </summary>
        protected IEnumerable<PaymentProduct> paymentProducts = null;

        [Obfuscation(Exclude = true)]
        public abstract event EventHandler<EventArgs> OnCategoryChanged;

        private List<string> cleanupAssetsList = new List<string>();

        // id vs view objects
        private Dictionary<OfferItem, GridItem> categoryGridItemByOffer = new Dictionary<OfferItem, GridItem>();
        /// <summary>
        /// Offers whose decorative icons were given a definition but not queued for loading; C
        /// loads their icon containers and empties the list.
        /// </summary>
        private List<OfferItem> pendingOfferItems = new List<OfferItem>();
        /// <summary>
        /// Keyed by the offer's e() value and never cleared in this class, so a reopened dialogue
        /// reuses the same views instead of restoring new ones from the pool.
        /// </summary>
        private Dictionary<OfferDefinition, GridItem> gridItemCache = new Dictionary<OfferDefinition, GridItem>();
    #endregion

        public string ItemIconName = "IconPropertyValueCurrencyHard";

        public override void A(UnityViewProxy view) {
            // Both lists are emptied before base.A so that only content added by this opening is
            // waited on.
            base.PendingLoadContent.Clear();
            this.pendingOfferItems.Clear();

            base.A(view);

            // Setup must precede Prompt because Prompt restores views from the pool that Setup
            // fills.
            Setup();
            Prompt();
            Payment();
        }

        public override void B() {
            this.OfferItemsPanel.ResetPosition();

            foreach (KeyValuePair<OfferDefinition, GridItem> gridItemPair in this.gridItemCache) {
                // Cached views are only hidden, not disposed, so Prompt can reuse them next time.
                gridItemPair.Value.View.SetActiveSilent(false);
            }

            base.B();
            
            // clear
            this.categoryGridItemByOffer.Clear();
            this.cleanupAssetsList.Clear();
        }

        #region SHOP RELATED METHODS
        public virtual void SetData(ICollection<CategoryDefinition> categories, ICollection<OfferItem> offers) {
            // ToList copies the categories, so later changes to the caller's collection do not
            // affect them; the offers are kept by reference.
            this.requestedCategories = categories.ToList();
            this.unfilteredOfferItems = offers;
        }

        public virtual void SetActiveCategory(CategoryDefinition activeCategory) {
            this.activeCategoryDefinition = activeCategory;
        }

        public void SetHighlightOffers(ICollection<OfferDefinition> highlights) {
            this.highlightOffers = highlights; ;
        }

        public void ProcessPaymentProducts(IEnumerable<PaymentProduct> products) {
            this.paymentProducts = products;

            // Binds at once to the grid items already built; products that arrive before Prompt
            // are instead found by the product lookup there and by the Payment calls in A and C.
            Payment();
        }
        #endregion
        #region PREPARE
        private void Setup() {
            UIPrefab poolPrefab = this.OfferItemsGrid.FindComponent<UIPrefab>(true);
            string[] poolPrefabTags = poolPrefab.Tags;
            GameObject[] poolPrefabPrefabs = poolPrefab.Prefabs;

            // Hide pool prefabs (as they're referenced from the scene); must be done before reusing prefabs
            UnityUIHelper.HidePrefabs(poolPrefabPrefabs);

            // Tags and prefabs are paired by index up to the shorter array, e.g. three tags and
            // two prefabs store only two entries.
            for (int i = 0; i < Mathf.Min(poolPrefabTags.Length, poolPrefabPrefabs.Length); ++i) {
                DialogueShopCategoryBase.Pool.Store(poolPrefabPrefabs[i], poolPrefabTags[i]);
            }
        }
        #endregion

        protected override void C() {
            base.C();

            // ApplyCategory runs before the deferred icon setup below, so views are already shown
            // or hidden when the icon containers are loaded.
            this.ApplyCategory(this.activeCategoryDefinition);

            this.Payment();

            // this piece is because we don't know what categories will require this product before we
            // receive the list of products
            foreach(OfferItem offerItem in this.pendingOfferItems) {
                // Every pending offer was added to categoryGridItemByOffer in the same Prompt
                // pass, so the indexer finds it.
                foreach(LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase iconContainer in this.categoryGridItemByOffer[offerItem].View.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true)) {
                    iconContainer.A(this.viewProxy);
                }
            }
            this.pendingOfferItems.Clear();
        }

        protected void ApplyCategory(CategoryDefinition activeCategory) {
            // Works from the activeCategoryDefinition field; every offer the filter returns must
            // have a view built by Prompt or the indexer below throws KeyNotFoundException.
            var OfferItemsTagsByOfferItems = B(this.activeCategoryDefinition);
            GameObject scrollTo = null;

            foreach (var OfferItemsTag in OfferItemsTagsByOfferItems) {
                var gridItem = this.categoryGridItemByOffer[OfferItemsTag.Key];
                var offerItemContainer = gridItem.View.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(true);

                // highlight is defined by currently active category highlight list
                if (null != this.highlightOffers && this.highlightOffers.Contains(OfferItemsTag.Key.e())) {
                    offerItemContainer.ShowHighlightStatus(ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase.State.Highlight);

                    if (null == scrollTo) {
                        scrollTo = gridItem.View;
                    }
                } else {
                    offerItemContainer.ShowHighlightStatus(ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase.State.Normal);
                }

                foreach (ApplicationViewMonoBehaviour.TutorialConditionBase child in offerItemContainer.FindComponentsRecursively<ApplicationViewMonoBehaviour.TutorialConditionBase>(true)) {
                    child.Update();
                }

                gridItem.View.SetActiveSilent(true);
            }

            // Offers outside the active category are hidden; the ContainsKey check covers offers
            // that no requested category produced and that therefore have no view.
            foreach (OfferItem item in this.unfilteredOfferItems.Where(item => !OfferItemsTagsByOfferItems.ContainsKey(item))) {
                if (this.categoryGridItemByOffer.ContainsKey(item)) {
                    var gridItem = this.categoryGridItemByOffer[item];
                    gridItem.View.SetActiveSilent(false);
                }
            }

            if (0 < this.categoryGridItemByOffer.Count) {
                this.categoryGridItemByOffer.Values.First().View.NotifyStateChanged();
            }

            // With no highlight the grid is laid out again and the panel is moved back to x = 0,
            // e.g. a local x of -250 gives MoveRelative(+250, 0, 0), before ResetPosition.
            if (null == scrollTo) {
                this.OfferItemsGrid.Reposition();

                this.OfferItemsPanel.MoveRelative(new Vector3(-(this.OfferItemsPanel.transform.localPosition.x), 0, 0));
                this.OfferItemsPanel.ResetPosition();
            } else {
                this.OfferItemsGrid.Reposition(() => {
                });
            }

            // refresh after optimizer
            foreach(LifeViewMonoBehaviour.WidgetClippedScrollViewOptimizerBase optimizer in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetClippedScrollViewOptimizerBase>(true)) {
                optimizer.OnParentIndexingComplete();
            }
            if(null != this.OfferItemsPanel.panel) {
                this.OfferItemsPanel.panel.Refresh();
            }
        }

        protected void Payment() {
            if (null != this.paymentProducts) {
                foreach (PaymentProduct paymentProduct in this.paymentProducts) {
                    // SingleOrDefault throws InvalidOperationException if two built offers share
                    // the same e().bC value as this ProductId; products without a matching offer
                    // are skipped.
                    OfferItem matchingOfferItem = this.categoryGridItemByOffer.Keys.SingleOrDefault(value => value.e().bC == paymentProduct.ProductId);
                    if (null != matchingOfferItem) {
                        var gridItem = this.categoryGridItemByOffer[matchingOfferItem];
                        var offerItemContainer = gridItem.View.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(true);

                        offerItemContainer.SetComponents(matchingOfferItem, paymentProduct);
                        offerItemContainer.SetComponents(paymentProduct, HandleOfferContainerEvent);
                        // Both SetComponents calls come before UpdateIfValid so the container
                        // updates with the offer, the product and the event handler all set.
                        offerItemContainer.UpdateIfValid();
                    }
                }
            }
        }
        
        private void Prompt() {
            Dictionary<OfferItem, string> tagsByOfferItems = new Dictionary<OfferItem, string>();

            this.categoryGridItemByOffer.Clear();

            foreach (CategoryDefinition category in this.requestedCategories) {
                // The category that comes first wins for an offer found in several; e.g. an offer
                // tagged "Large" by the first category and "Small" by the second keeps "Large", so
                // the order of requestedCategories decides its view type.
                var OfferItemsTagsByOfferItems = B(category).Where(pair => tagsByOfferItems.ContainsKey(pair.Key) == false);

                foreach (KeyValuePair<OfferItem, string> pair in OfferItemsTagsByOfferItems) {
                    tagsByOfferItems.Add(pair.Key, pair.Value);
                }
            }

            int i = 0;
            foreach (KeyValuePair<OfferItem, string> tagsByOfferItem in tagsByOfferItems) {
                var gridItem = default(GridItem);
                var offerItemContainer = default(ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase);

                // True only if the preload count is positive, i minus the queued offers is at most
                // that count, and the offer's e().e() contains the active category. With a count
                // of 2 and fresh offers all in the active category, indices 0, 1 and 2 pass, index
                // 3 fails (3 > 2) and is queued, and index 4 gives 4 - 1 = 3 and fails too. The
                // value goes to A as its prepare flag.
                bool loadOnDemand =
                    0 < this.ThumbnailsPreloadCount && i - this.pendingOfferItems.Count <= this.ThumbnailsPreloadCount &&
                    tagsByOfferItem.Key.e().e().Contains(this.activeCategoryDefinition);

                // move here from get decorative tag on item bank
                if (this.gridItemCache.ContainsKey(tagsByOfferItem.Key.e())) {
                    gridItem = this.gridItemCache[tagsByOfferItem.Key.e()];

                    // SingleOrDefault throws InvalidOperationException if more than one icon
                    // container under the view has a non-null c().
                    var iconContainer = gridItem.View.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true).SingleOrDefault(c => null != c.c());
                    if (false == gridItem.Equals(tagsByOfferItem.Value)) {
                        // switch item type
                        DialogueShopCategoryBase.Pool.Dispose(gridItem.View);

                        var itemSelectorSibling = DialogueShopCategoryBase.Pool.Restore(tagsByOfferItem.Value);
                        if (null != iconContainer) {
                            foreach (LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase childIconContainer in gridItem.View.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true)) {
                                childIconContainer.SetDefinition(iconContainer.c());
                            }
                        }

                        gridItem.Init(itemSelectorSibling, tagsByOfferItem.Value);

                        this.A(gridItem, tagsByOfferItem.Key, loadOnDemand);
                    } else if(null == iconContainer) {
                        this.A(gridItem, tagsByOfferItem.Key, loadOnDemand);
                    }

                    offerItemContainer = gridItem.View.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(true);
                } else {
                    // New path: a view is restored from the pool for the tag, prepared, and cached
                    // under the offer's e() value for later openings.
                    gridItem = new GridItem(tagsByOfferItem.Key.e());

                    var itemSelectorSibling = DialogueShopCategoryBase.Pool.Restore(tagsByOfferItem.Value);
                    gridItem.Init(itemSelectorSibling, tagsByOfferItem.Value);

                    offerItemContainer = itemSelectorSibling.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(true);

                    this.A(gridItem, tagsByOfferItem.Key, loadOnDemand);

                    this.gridItemCache.Add(tagsByOfferItem.Key.e(), gridItem);
                }

                // setup offer container
                PaymentProduct matchingPaymentProduct = this.A(tagsByOfferItem.Key, this.paymentProducts);
                // Only offers with a non-empty e().bC take a payment product; the others get their
                // container set from the offer alone.
                if (false == string.IsNullOrEmpty(tagsByOfferItem.Key.e().bC)) {
                    offerItemContainer.SetComponents(tagsByOfferItem.Key, matchingPaymentProduct);
                } else {
                    offerItemContainer.SetComponents(tagsByOfferItem.Key);
                }

                // add to grid
                gridItem.View.name = string.Format("_{0}", ++i);
                UnityUIHelper.AddChild(this.OfferItemsGrid.gameObject, gridItem.View);

                // customize drag view
                foreach (UIDragScrollView childDragScrollView in gridItem.View.FindComponentsRecursively<UIDragScrollView>(true)) {
                    UIScrollView parentScrollView = childDragScrollView.gameObject.FindParentComponent<UIScrollView>(true);

                    if (null != parentScrollView) {
                        childDragScrollView.scrollView = parentScrollView;
                    }
                }

                // Keys are unique because tagsByOfferItems is a dictionary and the map was emptied
                // at the start of Prompt.
                this.categoryGridItemByOffer.Add(tagsByOfferItem.Key, gridItem);
            }
        }

        /// <summary>
        /// Binds the offer container and always queues it in PendingLoadContent. Icon containers
        /// with a null c() count as decorative and get the offer's e() value as their definition.
        /// When prepare is true they are also queued for loading now; otherwise the offer is added
        /// once to pendingOfferItems and C loads those containers later.
        /// </summary>
        private void A(GridItem gridItem, OfferItem source, bool prepare) {
            var offerItemContainer = gridItem.View.FindComponent<ApplicationViewMonoBehaviour.DialogueShopOfferContainerBase>(true);

            // triggers prepare
            offerItemContainer.SetComponents(source, this.HandleOfferContainerEvent);
            base.PendingLoadContent.Add(offerItemContainer);

            var decorativeTagContainer =
                gridItem.View
                    .FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(true)
                        .Where(c => null == c.c());

            // prepare directly
            if (prepare) {
                foreach (var decorativeTagIcon in decorativeTagContainer) {
                    decorativeTagIcon.SetDefinition(source.e());

                    base.PendingLoadContent.Add(decorativeTagIcon);
                }
            } else if (false == this.pendingOfferItems.Contains(source)) {     // queue add
                this.pendingOfferItems.Add(source);

                foreach (var decorativeTagIcon in decorativeTagContainer) {
                    decorativeTagIcon.SetDefinition(source.e());
                }
            }
        }

        private Dictionary<OfferItem, string> B(CategoryDefinition category) {
            // SingleOrDefault throws InvalidOperationException if more than one filter supports
            // the category; with none, the category shows no offers.
            var filter = this.FindComponents<ApplicationViewMonoBehaviour.DialogueShopFilterDefaultBase>(true).SingleOrDefault(dialog => dialog.IsSupported(category));

            if (null != filter) {
                // Only offers whose e().e() contains the category reach the filter.
                var offerItems = this.unfilteredOfferItems.Where(item => item.e().e().Contains(category));

                filter.SetFacade(this.viewProxy);
                Dictionary<OfferItem, string> displayItemsTags = filter.Filter(offerItems, this.viewProxy.D());

                // customize item tags
                foreach (var customizer in this.FindComponents<ApplicationViewMonoBehaviour.DialogueShopOfferCustomizerBase>(true)) {
                    customizer.Customize(displayItemsTags, this.viewProxy);
                }

                return displayItemsTags;
            }

            return new Dictionary<OfferItem, string>();
        }

        private PaymentProduct A(OfferItem item, IEnumerable<PaymentProduct> paymentProducts) {
            if (null != paymentProducts) {
                // Null when no products are known or none matches; SingleOrDefault throws
                // InvalidOperationException if two products share the ProductId.
                return paymentProducts.SingleOrDefault(paymentProduct => item.e().bC == paymentProduct.ProductId);
            }

            return null;
        }
        [Obfuscation(Exclude = true)]
        private void HandleOfferContainerEvent(object sender, Life.Unity.Model.ViewEventArguments args) {
            // Passed as the handler in SetComponents so that events from offer containers are
            // raised again from this dialogue through TriggerEvent.
            this.TriggerEvent(args);
        }

        protected partial class GridItem {
            public OfferDefinition Metadata { get; private set; }

            public string Tag { get; private set; }

            public GameObject View { get; private set; }

            /// <summary>
            /// Only Metadata is set here; View and Tag stay null until Init, which Prompt calls
            /// before using View.
            /// </summary>
            public GridItem(OfferDefinition metadata) {
                this.Metadata = metadata;
            }
        }
    }
}
