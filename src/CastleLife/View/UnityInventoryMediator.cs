/*
 * Opens an inventory popup from the player's inventories and moves stray tile objects into one
 * repository. On registration, some items from Facade.ModelProxy.G() are switched silently into
 * the repository with id TileObjectsRepositoryId. These are the items that are not of the four
 * listed families and are in neither the playfield stock nor that repository. An Open
 * UnityInventoryEventNotification builds the popup through the supplied delegate, with an optional
 * preselected inventory. Popup events either place a tile object on the playfield and close the
 * popup, or close it on Back or Close.
 */
namespace CastleLife.View
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Common.Mvc;
    using Life.Controller;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.View;
    using Life.View;

    /// <summary>
    /// Gives inventory events their own notification type, which is the only one this mediator
    /// registers for.
    /// </summary>
    public sealed class UnityInventoryEventNotification : UnityCustomEventNotification<UnityInventoryEventNotification>
    {
    }

    public sealed class UnityInventoryMediator : UnityMediator<UnityInventoryMediator>
    {
        /// <summary>
        /// Definition id of the repository that receives pending tile objects in OnRegister.
        /// </summary>
        private const uint TileObjectsRepositoryId = 9120u;

        private readonly Func<IUnityModuleMediator, ICollection<RepositoryItem>, string, UnityPopupInventoryViewComponent> viewComponentDelegate;

        private UnityPopupInventoryViewComponent viewComponent;

        public UnityInventoryMediator(Func<IUnityModuleMediator, ICollection<RepositoryItem>, string, UnityPopupInventoryViewComponent> viewComponentDelegate)
        {
            this.viewComponentDelegate = viewComponentDelegate;
        }

        public override void RegisterNotificationInterests()
        {
            GetView().RegisterMediator(this, new[] { UnityInventoryEventNotification.ID });
        }

        public override void HandleNotification(IViewNotification notification)
        {
            // Evento llegado por Unity
            if (notification is UnityInventoryEventNotification)
            {
                var customEvent = notification as UnityInventoryEventNotification;
                switch (customEvent.Event)
                {
                    case ViewEventAction.Open:

                        // A second Open while the popup exists is ignored.
                        if (viewComponent == null)
                        {
                            // Construccion del bolso
                            var items = new List<RepositoryItem>();
                            var playerInventories = Facade.ModelProxy.D();
                            foreach (var inventory in playerInventories.Where(x => x.Definition.family == Family.RespositoryInventory))
                            {
                                // Inventories whose definition fails Check with an empty family
                                // array are left out.
                                if (!inventory.Definition.Check(Facade.ModelProxy, new Family[0]))
                                    continue;

                                items.Add(inventory);
                            }

                            // The string is passed as the delegate's third parameter; for
                            // UnityPopupInventoryViewComponent that parameter is the asset name.
                            viewComponent = viewComponentDelegate(this, items, "-- BOLSO --");
                            viewComponent.OnEvent += OnCustomEvent;

                            // This break leaves the switch: without a selectedInventoryId entry,
                            // the popup opens with nothing preselected.
                            if (customEvent.Data == null || !customEvent.Data.Contains("selectedInventoryId"))
                                break;

                            // The stored value must be a boxed uint for the unboxing cast to
                            // succeed; when no listed inventory has that id, nothing is added.
                            var selectedInventoryItem = items.FirstOrDefault(x => x.Definition.id == (uint)customEvent.Data["selectedInventoryId"]);
                            if (selectedInventoryItem != null)
                            {
                                viewComponent.AddInventoryItem(selectedInventoryItem);
                            }
                        }
                        break;
                }
            }
        }

        public override void OnRegister()
        {
            var tileObjectsRepository = Facade.ModelProxy.D().FirstOrDefault(x => x.Definition.id == TileObjectsRepositoryId);
            // The query is deferred, so each filter runs per item as the loop enumerates and sends
            // notifications.
            var pendingTileObjects = Facade.ModelProxy.G().Where(item => !new[] { Family.IdleBuildingQuestBuildingStatic, Family.IdleBuildingEnvironmentStatic, Family.StreetStatic, Family.TileObjectBuildingSiteStatic }.Contains(item.Definition.Family)
                && !this.GetProxy<PlayfieldProxy>().Playfield.EnumerateStock().Contains(item)
                && !tileObjectsRepository.EnumerateStock().Contains(item));

            foreach (var tileObject in pendingTileObjects)
            {
                // Silent is set on every switch; one notification is sent per pending item.
                this.GetController().SendNotification(new PlayerSwitchRepositoryNotification
                {
                    Item = tileObject,
                    Target = tileObjectsRepository,
                    Silent = true
                });
            }

            base.OnRegister();
        }

        /// <summary>
        /// Metodo que escucha todos los eventos del original Inventory.
        /// </summary>
        /// <param name="sender">Inventario.</param>
        /// <param name="ee">Evento.</param>
        private void OnCustomEvent(object sender, ViewEventArguments ee)
        {
            // ObjectParameter is cast with as, so a value that is not a TileObjectItem arrives as
            // null.
            if (ee.Parameter == "TileObjectItem")
            {
                InventoryPlayTileObject(ee.ObjectParameter as TileObjectItem);
            }
            else
            {
                var action = ee.Action;
                if (action == ViewEventAction.Back || action == ViewEventAction.Close)
                {
                    CloseInventory();
                }
            }
        }

        private void CloseInventory()
        {
            if (viewComponent != null)
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }

        public override void OnRemove()
        {
            CloseInventory();
        }

        private void InventoryPlayTileObject(TileObjectItem tileObjectItem)
        {
            GetView().NotifyObservers(new UnityTileObjectPlaceOnPlayfieldNotification
            {
                TileObjectItem = tileObjectItem,
                TargetPlayfieldItem = this.GetProxy<PlayfieldProxy>().Playfield
            });

            // El inventario se cierra al poner un objeto en el mundo.
            CloseInventory();
        }
    }
}
