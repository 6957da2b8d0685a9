/*
 * Supplies the building blocks for a behaviour tree that handles one offer item: placing it,
 * testing its state and currency deficiencies, prompting, and ending an edit. Unlike the offer
 * behaviour, it holds its collaborators directly in the view field and in the settable OfferItem,
 * TileObjectItem, ViewProxy and Controller properties, which must be filled before the tree runs.
 * Decorators and actions keep their arguments in holder objects whose methods become the Decorator
 * and TreeAction delegates. Actions either post notifications on the view or send requests to the
 * controller.
 */
using System;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using static Life.Model.ChargeDefinition;
using Life.Model.Data;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
    public abstract class TileObjectsOfferItemBehaviourBase : IViewBehaviour
    {
        /// <summary>
        /// Backing field shared by View, A() and SetView, so all three read and write the same
        /// reference.
        /// </summary>
        private IView view;

        public IView View
        {
            get { return view; }
            set { view = value; }
        }

        public abstract Composite<object> AssetBehaviour { get; }

        protected TileObjectsOfferItemBehaviourBase()
        {
        }

        public sealed class CustomEventBehaviour : Decorator
        {
            /// <summary>
            /// Gates on a custom event owned by this OfferItem and handles only the Cancel name.
            /// The Sequence finishes the edit before disabling the offer, so the edit-finished
            /// notification is posted before the disable notification.
            /// </summary>
            public CustomEventBehaviour(TileObjectsOfferItemBehaviourBase behaviour)
                : base(new GeneralComposites.IsCustomEventDecorator(
                    new IsCustomEventOwnerDecorator(behaviour,
                    new PrioritySelector(
                        new GeneralComposites.IsCustomEventNameDecorator(ViewEventAction.Cancel,
                        new Sequence(
                            new EndEditItemAction(behaviour),
                            new TileObjectsOfferBehaviourBase.EndOfferAction(behaviour)))))))
            {
            }
        }

        public sealed class IsOfferItemStateDecorator : Decorator
        {
            public IsOfferItemStateDecorator(TileObjectsOfferItemBehaviourBase behaviour, OfferState state, Composite<object> child)
                : base(new StateCondition { behaviour = behaviour, state = state }.Matches, child)
            {
            }

            internal sealed class StateCondition
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;
                internal OfferState state;

                internal bool Matches(object treeEvent)
                {
                    // Every evaluation has a side effect: it first sends an update request for
                    // OfferItem, and only afterwards compares the state with OfferItem.B(). Unlike
                    // UpdateOfferItemAction, this request has no Owner.
                    IController controller = this.behaviour.Controller;
                    OfferUpdateSingleNotification updateNotification = new OfferUpdateSingleNotification();
                    updateNotification.OfferItem = this.behaviour.OfferItem;
                    controller.SendNotification((IControllerNotification)updateNotification);
                    return this.state == this.behaviour.OfferItem.B();
                }
            }
        }

        public sealed class IsCustomEventOwnerDecorator : Decorator
        {
            public IsCustomEventOwnerDecorator(TileObjectsOfferItemBehaviourBase behaviour, Composite<object> child)
                : base(new OwnerCondition { behaviour = behaviour }.Matches, child)
            {
            }

            internal sealed class OwnerCondition
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;

                internal bool Matches(object treeEvent)
                {
                    // Both sides are compared as EntityItemBase. An Owner that is not an OfferItem
                    // becomes null through `as`. Assumes a NotificationEvent carrying a
                    // UnityDefaultCustomEventNotification.
                    return (EntityItemBase)this.behaviour.OfferItem == (EntityItemBase)(((treeEvent as NotificationEvent).Notification as UnityDefaultCustomEventNotification).Owner as OfferItem);
                }
            }
        }

        public sealed class OfferContainsDeficienciesDecorator : Decorator
        {
            public OfferContainsDeficienciesDecorator(TileObjectsOfferItemBehaviourBase behaviour, string[] currencyAssets, Composite<object> child)
                : base(new DeficiencyCondition { behaviour = behaviour, currencyAssets = currencyAssets }.Matches, child)
            {
            }

            internal sealed class DeficiencyCondition
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;
                internal string[] currencyAssets;

                internal bool Matches(object treeEvent)
                {
                    // True when at least one invoice is deficient in a listed currency; with no
                    // invoices the result is false.
                    bool containsDeficiencies = global::Common.Linq.Enumerable.Any<ChargeInvoice>(this.behaviour.OfferItem.Invoices, new Func<ChargeInvoice, bool>(this.IsDeficientCurrency));
                    return containsDeficiencies;
                }

                internal bool IsDeficientCurrency(ChargeInvoice invoice)
                {
                    // An invoice needs both an underflow and a fee asset listed in currencyAssets.
                    // Example: with currencyAssets {gold}, an underflowing gold invoice counts,
                    // while an underflowing wood invoice and a gold invoice without underflow do
                    // not. An empty currencyAssets array never matches.
                    return invoice.Underflow && global::Common.Linq.Enumerable.Any<string>(this.currencyAssets, asset => asset == invoice.FeeDefinition.Asset);
                }
            }
        }
        
        public sealed class PlaceOfferAction : TreeAction
        {
            public PlaceOfferAction(TileObjectsOfferItemBehaviourBase behaviour)
                : base(new PlaceStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class PlaceStep
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    // Assumes a TileObjectPlaceEvent; its playfield, tile X and Z, and rotation
                    // are copied with this OfferItem into one place request for the controller.
                    TileObjectPlaceEvent placeEvent = treeEvent as TileObjectPlaceEvent;
                    IController controller = this.behaviour.Controller;
                    PlayfieldTileObjectPlaceOfferNotification placeNotification = new PlayfieldTileObjectPlaceOfferNotification();
                    placeNotification.OfferItem = this.behaviour.OfferItem;
                    placeNotification.PlayfieldItem = placeEvent.PlayfieldItem;
                    placeNotification.PositionTileX = placeEvent.PositionTileX;
                    placeNotification.PositionTileZ = placeEvent.PositionTileZ;
                    placeNotification.Rotation = placeEvent.Rotation;
                    controller.SendNotification((IControllerNotification)placeNotification);
                }
            }
        }

        public sealed class OpenDeficienciesPromptAction : TreeAction
        {
            public OpenDeficienciesPromptAction(TileObjectsOfferItemBehaviourBase behaviour, string asset, string icon)
                : base(new PromptStep { behaviour = behaviour, asset = asset, icon = icon }.Execute)
            {
            }

            internal sealed class PromptStep
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;
                internal string asset;
                internal string icon;

                internal void Execute(object treeEvent)
                {
                    ((INotifier)this.behaviour.View).NotifyObservers((IViewNotification)new UnityOpenPromptNotification(
                        new UnityPromptChargeDeficienciesViewComponent(this.behaviour.OfferItem, this.behaviour.ViewProxy, this.asset, this.icon, this.behaviour.OfferItem, null),
                        this.behaviour.OfferItem,
                        null));
                }
            }
        }

        public sealed class CreateAnotherOfferAction : TreeAction
        {
            public CreateAnotherOfferAction(TileObjectsOfferItemBehaviourBase behaviour)
                : base(new CreateAnotherStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class CreateAnotherStep
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    IView currentView = this.behaviour.View;
                    UnityTileObjectPlaceOfferSetItemNotification setItemNotification = new UnityTileObjectPlaceOfferSetItemNotification();
                    // Re-posts the same OfferItem as a set-item notification, the type
                    // IsOfferSetItemDecorator in the offer behaviour matches.
                    setItemNotification.OfferItem = this.behaviour.OfferItem;
                    ((INotifier)currentView).NotifyObservers((IViewNotification)setItemNotification);
                }
            }
        }

        public sealed class EndEditItemAction : TreeAction
        {
            public EndEditItemAction(TileObjectsOfferItemBehaviourBase behaviour)
                : base(new EndEditStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class EndEditStep
            {
                internal TileObjectsOfferItemBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    IView currentView = this.behaviour.View;
                    UnityTileObjectEditItemFinishedNotification finishedNotification = new UnityTileObjectEditItemFinishedNotification();
                    // Reports TileObjectItem as finished on the view; the event itself is not
                    // read.
                    finishedNotification.Item = this.behaviour.TileObjectItem;
                    ((INotifier)currentView).NotifyObservers((IViewNotification)finishedNotification);
                }
            }
        }

        /// <summary>
        /// The tile object that EndEditItemAction reports as finished.
        /// </summary>
        public TileObjectItem TileObjectItem { get; set; }

        /// <summary>
        /// Read by every condition and every action except EndEditItemAction, so it must be set
        /// before the tree runs.
        /// </summary>
        public OfferItem OfferItem { get; set; }

        /// <summary>
        /// Only the deficiencies prompt uses this proxy.
        /// </summary>
        public UnityViewProxy ViewProxy { get; set; }

        /// <summary>
        /// Returns the view field, the same value as View.
        /// </summary>
        public IView A()
        {
            return this.view;
        }

        /// <summary>
        /// Has the same effect as the View setter.
        /// </summary>
        public void SetView(IView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Receives the state check's update request and PlaceOfferAction's place request.
        /// </summary>
        public IController Controller { get; set; }
    }
}
