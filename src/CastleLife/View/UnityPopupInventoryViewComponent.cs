/*
 * Shows a set of repository items in an inventory window loaded from an asset. OnLoadComplete
 * hands the items to the window's IUnityInventoryItemsProcessor and starts the content load.
 * AddInventoryItem calls that arrive before DisplayElement exists are queued in pendingActions and
 * run, in order, when the content load finishes.
 */
namespace CastleLife.View
{
    using System;
    using System.Collections.Generic;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.View;
    using static LifeViewMonoBehaviour;

    public class UnityPopupInventoryViewComponent : UnityUIViewComponentBase
    {
        protected readonly IUnityModuleMediator ParentMediator;
        protected readonly string Asset;

        private ICollection<RepositoryItem> groupItems;
        /// <summary>
        /// Actions wait here until the content load handler runs them once and clears the list.
        /// </summary>
        private List<Action> pendingActions = new List<Action>();

        public UnityPopupInventoryViewComponent(IUnityModuleMediator mediator, ICollection<RepositoryItem> groupItems, string asset)
            : base(mediator.Facade)
        {
            ParentMediator = mediator;
            this.groupItems = groupItems;
            Asset = asset;

            LoadAsset(Asset);
        }

        public void AddInventoryItem(RepositoryItem inventory)
        {
            // Without a DisplayElement there is no window to search, so the group is added later
            // by the content load handler.
            if (this.DisplayElement == null)
            {
                pendingActions.Add(() =>
                {
                    var inventoryGroup = this.DisplayElement.GetComponentInWindowGameObject<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
                    inventoryGroup.AddGroup(inventory);
                });
            }
            else
            {
                var inventoryGroup = this.DisplayElement.GetComponentInWindowGameObject<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
                inventoryGroup.AddGroup(inventory);
            }
        }

        protected override void OnLoadComplete()
        {
            base.OnLoadComplete();
            this.DisplayElement.Content.OnLoadComplete += OnLoadComplete;

            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            var itemInventory = this.DisplayElement.GetComponentInWindowGameObject<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
            // The initial items are set up before Content.Load starts, and groups queued by
            // AddInventoryItem are added afterwards.
            itemInventory.SetupView(groupItems);

            this.DisplayElement.Content.Load(Facade);
        }

        protected void CloseWorldBuilderAndOpenMarketPlace()
        {
            // Only acts when the parent mediator is a UnityShopMediator; for any other mediator
            // nothing happens.
            if (ParentMediator is UnityShopMediator)
            {
                (ParentMediator as UnityShopMediator).CloseAndMarketPlace();
            }
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
            this.DisplayElement.Content.OnLoadComplete -= OnLoadComplete;
            foreach (var action in pendingActions)
            {
                action();
            }
            pendingActions.Clear();
            this.DisplayElement.SelectCompatibleManager(true);
        }
    }
}
