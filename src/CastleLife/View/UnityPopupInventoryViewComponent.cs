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

    /// <summary>
    /// Inventory popup view. Calls made before the controller exists are queued and run once the
    /// view has loaded.
    /// </summary>
    public class UnityPopupInventoryViewComponent : UnityUIViewComponentBase
    {
        protected readonly IUnityModuleMediator ParentMediator;
        protected readonly string Asset;

        private ICollection<RepositoryItem> groupItems;
        private List<Action> pendingActions = new List<Action>();

        public UnityPopupInventoryViewComponent(IUnityModuleMediator mediator, ICollection<RepositoryItem> groupItems, string asset)
            : base(mediator.Facade)
        {
            ParentMediator = mediator;
            this.groupItems = groupItems;
            Asset = asset;

            SetupController(Asset);
        }

        public void AddInventoryItem(RepositoryItem inventory)
        {
            // Queued actions are replayed in call order in OnLoadComplete.
            if (this.Controller == null)
            {
                pendingActions.Add(() =>
                {
                    var inventoryGroup = this.Controller.Get<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
                    inventoryGroup.AddGroup(inventory);
                });
            }
            else
            {
                var inventoryGroup = this.Controller.Get<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
                inventoryGroup.AddGroup(inventory);
            }
        }

        protected override void OnInitializeView()
        {
            base.OnInitializeView();
            this.Controller.ViewComponent.OnLoadComplete += OnLoadComplete;

            this.Controller.SetBackgroundState(false);
            this.Controller.SetActive(true);

            // Groups given at construction are set up during initialization. Groups added later go
            // through AddGroup.
            var itemInventory = this.Controller.Get<IUnityInventoryItemsProcessor>(false) as IUnityInventoryItemsProcessor;
            itemInventory.SetupView(groupItems);

            this.Controller.ViewComponent.ConnectHud(Facade);
        }

        protected void CloseWorldBuilderAndOpenMarketPlace()
        {
            // Acts only when the parent mediator is a UnityShopMediator, and does nothing
            // otherwise.
            if (ParentMediator is UnityShopMediator)
            {
                (ParentMediator as UnityShopMediator).CloseAndMarketPlace();
            }
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
            // It unsubscribes before replaying, and the queue is cleared afterwards so each action
            // runs once.
            this.Controller.ViewComponent.OnLoadComplete -= OnLoadComplete;
            foreach (var action in pendingActions)
            {
                action();
            }
            pendingActions.Clear();
            this.Controller.SetBackgroundState(true);
        }
    }
}
