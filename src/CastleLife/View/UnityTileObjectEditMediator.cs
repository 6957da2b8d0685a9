/*
 * Connects tile edit notifications to a UnityTileObjectEditViewComponent and reports the result of
 * an edit as view notifications. Enable and disable notifications switch the component and show or
 * hide the same four window manager elements. Set-item and item-finished notifications configure
 * or clear the edited item. The Finish methods send placement, destruct, inventory or cancel
 * notifications for the component's current TileObjectItem.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Collection;
using Common.ExceptionHandling;
using Common.GoogleAnalytics;
using Common.Mvc;
using Common.Util;
using Common.WwwAccess;
using Ionic.Zip;
using JetBrains.Annotations;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using ProtoBuf;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>Wrapper to provide tile edit mode with point of view from mediator.</summary>
    public sealed class UnityTileObjectEditMediator : UnityMediator<UnityTileObjectEditMediator>
    {
        /// <summary>
        /// Factory called in OnRegister with this mediator, so the component is null until
        /// registration.
        /// </summary>
        private readonly Func<UnityTileObjectEditMediator, UnityTileObjectEditViewComponent> tileObjectsEditComponentDelegate;
        private UnityTileObjectEditViewComponent tileObjectsEditComponent;

        public UnityTileObjectEditMediator(Func<UnityTileObjectEditMediator, UnityTileObjectEditViewComponent> componentFactory)
        {
            tileObjectsEditComponentDelegate = componentFactory;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this,
                UnityTileObjectEditEnableNotification.ID,
                UnityTileObjectEditDisableNotification.ID,
                UnityTileObjectEditSetItemNotification.ID, UnityTileObjectEditItemFinishedNotification.ID);
        }

        public override void HandleNotification(IViewNotification e)
        {
            if (e.GetID() == UnityTileObjectEditEnableNotification.ID)
            {
                // The IsActive check makes a repeated enable a no-op, so the window manager calls
                // run only on a real state change; the disable branch is guarded the same way.
                if (!tileObjectsEditComponent.IsActive)
                {
                    tileObjectsEditComponent.Status(true);

                    // Hides the offer box and three button groups; the disable branch restores
                    // exactly these four, so an element added here needs its counterpart there.
                    this.Facade.WindowManager.ScreenLockOfferBox(ApiKeys.ITEM_HEADLINE).SetActiveInSelf(false);
                    this.Facade.WindowManager.SetUiFunctionButtonsVisibility(false);
                    this.Facade.WindowManager.SetUiFloatingButtonsVisibility(false);
                    this.Facade.WindowManager.SetUiMiniMenuButtonsVisibility(false);
                }
            }
            else if (e.GetID() == UnityTileObjectEditDisableNotification.ID)
            {
                if (tileObjectsEditComponent.IsActive)
                {
                    tileObjectsEditComponent.Status(false);

                    this.Facade.WindowManager.ScreenLockOfferBox(ApiKeys.ITEM_HEADLINE).SetActiveInSelf(true);
                    this.Facade.WindowManager.SetUiFunctionButtonsVisibility(true);
                    this.Facade.WindowManager.SetUiFloatingButtonsVisibility(true);
                    this.Facade.WindowManager.SetUiMiniMenuButtonsVisibility(true);
                }
            }
            else if (e.GetID() == UnityTileObjectEditSetItemNotification.ID)
            {
                UnityTileObjectEditSetItemNotification n = e as UnityTileObjectEditSetItemNotification;

                // Passes the notification's item and options through; the item-finished branch
                // clears both with nulls.
                tileObjectsEditComponent.Configure(n.Item, n.Options);
            }
            else if (e.GetID() == UnityTileObjectEditItemFinishedNotification.ID)
            {
                tileObjectsEditComponent.Configure(null, null);
            }
        }

        // Called when the mediator is registered.
        public override void OnRegister()
        {
            // The factory is invoked on each registration, and its result replaces any earlier
            // component.
            tileObjectsEditComponent = tileObjectsEditComponentDelegate(this);
        }

        // Called when the mediator is removed.
        public override void OnRemove()
        {
        }

        /// <summary>
        /// Sends a place event for the component's current item, built from the tile's X and Z, the
        /// given rotation and the playfield read from PlayfieldProxy at call time.
        /// </summary>
        internal void Finish(ViewPlayfieldTile tile, byte rotation)
        {
            this.GetView().NotifyObservers(new UnityTileObjectFireEventNotification()
            {
                Item = tileObjectsEditComponent.TileObjectItem,
                BehaviourTreeEvent = new TileObjectPlaceEvent()
                {
                    PlayfieldItem = this.GetProxy<PlayfieldProxy>().Playfield,
                    PositionTileX = tile.X,
                    PositionTileZ = tile.Z,
                    Rotation = rotation
                }
            });
        }

        /// <summary>
        /// Destruct and inventory differ only in the Action value; both send an option-open
        /// notification for the current item.
        /// </summary>
        internal void FinishDestruct()
        {
            this.GetView().NotifyObservers(new UnityTileObjectOptionOpenNotification()
            {
                Item = tileObjectsEditComponent.TileObjectItem,
                Action = ViewEventAction.Destruct
            });
        }

        internal void FinishInventory()
        {
            this.GetView().NotifyObservers(new UnityTileObjectOptionOpenNotification()
            {
                Item = tileObjectsEditComponent.TileObjectItem,
                Action = ViewEventAction.Inventory
            });
        }

        /// <summary>
        /// Cancel goes out as a behaviour tree CancelEvent for the current item rather than as an
        /// option-open notification.
        /// </summary>
        internal void FinishCancel()
        {
            this.GetView().NotifyObservers(new UnityTileObjectFireEventNotification()
            {
                Item = tileObjectsEditComponent.TileObjectItem,
                BehaviourTreeEvent = new CancelEvent()
            });
        }
    }
}
