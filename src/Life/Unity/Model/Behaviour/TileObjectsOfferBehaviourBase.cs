/*
 * Provides the building blocks for a behaviour tree that drives a tile object offer through a
 * UnityTileObjectOfferMediator. Each nested decorator wraps a predicate on the incoming tree
 * event, mostly a type test on the notification inside a NotificationEvent. Each nested action
 * wraps a single step. Both keep their constructor arguments in a small holder object and hand its
 * method to the Decorator or TreeAction base as a delegate. Every action reaches the mediator
 * through the Mediator property, so Register must run before the tree executes. Requests sent to
 * the controller carry the mediator as Owner, which is the reference IsOfferUpdatedOwnerDecorator
 * compares against.
 */
using System;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
    public abstract class TileObjectsOfferBehaviourBase : IViewBehaviour
    {
        /// <summary>
        /// Reads the mediator's view on every access instead of caching it, so it needs Register to
        /// have run first.
        /// </summary>
        public IView View
        {
            get { return Mediator.GetView(); }
        }

        /// <summary>
        /// Subclasses return the root of their assembled tree here.
        /// </summary>
        public abstract Composite<object> AssetBehaviour { get; }

        /// <summary>
        /// Stores the mediator that every action, the owner check, View and A() use; calling it
        /// again switches all of them to the new mediator.
        /// </summary>
        public void Register(UnityTileObjectOfferMediator mediator)
        {
            Mediator = mediator;
        }

        protected TileObjectsOfferBehaviourBase()
        {
        }

        public sealed class IsOfferUpdatedDecorator : Decorator
        {
            public IsOfferUpdatedDecorator(Composite<object> child)
                : base(IsOfferUpdated, child)
            {
            }

            /// <summary>
            /// True only for a NotificationEvent carrying an OfferUpdatedNotification; a null event
            /// or any other event type yields false.
            /// </summary>
            private static Boolean IsOfferUpdated(Object treeEvent)
            {
                return treeEvent != null && treeEvent is NotificationEvent && (treeEvent as NotificationEvent).Notification is OfferUpdatedNotification;
            }
        }

        public sealed class IsTileObjectCreatedDecorator : Decorator
        {
            public IsTileObjectCreatedDecorator(Composite<object> child)
                : base(IsTileObjectCreated, child)
            {
            }

            /// <summary>
            /// Same kind of type test, for PlayfieldTileObjectCreatedNotification, which is the
            /// notification LoadItemRepresentationAction reads.
            /// </summary>
            private static Boolean IsTileObjectCreated(Object treeEvent)
            {
                return treeEvent != null && treeEvent is NotificationEvent && (treeEvent as NotificationEvent).Notification is
                    PlayfieldTileObjectCreatedNotification;
            }
        }

        public sealed class IsOfferEnableDecorator : Decorator
        {
            public IsOfferEnableDecorator(Composite<object> child)
                : base(IsOfferEnable, child)
            {
            }

            private static Boolean IsOfferEnable(Object treeEvent)
            {
                // Same kind of type test, for the place-offer enable notification.
                return treeEvent != null && treeEvent is NotificationEvent && (treeEvent as NotificationEvent).Notification is UnityTileObjectPlaceOfferEnableNotification;
            }
        }

        public sealed class IsOfferSetItemDecorator : Decorator
        {
            public IsOfferSetItemDecorator(Composite<object> child)
                : base(IsOfferSetItem, child)
            {
            }

            /// <summary>
            /// Same kind of type test, for the set-item notification that CreateAnotherOfferAction
            /// in the item behaviour posts and UpdateOfferItemAction reads.
            /// </summary>
            private static Boolean IsOfferSetItem(Object treeEvent)
            {
                return treeEvent != null && treeEvent is NotificationEvent && (treeEvent as NotificationEvent).Notification is UnityTileObjectPlaceOfferSetItemNotification;
            }
        }

        public sealed class IsOfferDisableDecorator : Decorator
        {
            public IsOfferDisableDecorator(Composite<object> child)
                : base(IsOfferDisable, child)
            {
            }

            /// <summary>
            /// Same kind of type test, for the disable notification that EndOfferAction posts.
            /// </summary>
            private static Boolean IsOfferDisable(Object treeEvent)
            {
                return treeEvent != null && treeEvent is NotificationEvent && (treeEvent as NotificationEvent).Notification is UnityTileObjectPlaceOfferDisableNotification;
            }
        }
        
        public sealed class IsTileObjectMultiPlaceTypeDecorator : Decorator
        {
            public IsTileObjectMultiPlaceTypeDecorator(Composite<object> child)
                : base(IsMultiPlaceType, child)
            {
            }

            private static Boolean IsMultiPlaceType(Object treeEvent)
            {
                // Unlike the notification checks, this assumes the event is a
                // RepresentationLoadedEvent whose Item definition is an EntityDefinitionBase;
                // there is no type guard.
                RepresentationLoadedEvent representationLoadedEvent = treeEvent as RepresentationLoadedEvent;
                // Only these three families pass; an item of any other family fails the check.
                return ((EntityDefinitionBase)representationLoadedEvent.Item.Definition).Family == Family.IdleBuildingDecorations
                       || ((EntityDefinitionBase)representationLoadedEvent.Item.Definition).Family == Family.IdleBuildingEnvironmentDefault
                       || ((EntityDefinitionBase)representationLoadedEvent.Item.Definition).Family == Family.StreetBasic;
            }
        }


        public sealed class IsTileObjectLimitDecorator : Decorator
        {
            /// <summary>
            /// Example: a decorator built with limit 1 passes an item whose definition Limit is 1
            /// and rejects one whose Limit is 3.
            /// </summary>
            public IsTileObjectLimitDecorator(int limit, Composite<object> child)
                : base(new LimitCondition { limit = limit }.Matches, child)
            {
            }

            /// <summary>
            /// Captures limit so that Matches can serve as the condition delegate.
            /// </summary>
            internal sealed class LimitCondition
            {
                internal int limit;

                internal bool Matches(object treeEvent)
                {
                    RepresentationLoadedEvent representationLoadedEvent = treeEvent as RepresentationLoadedEvent;
                    // Assumes a RepresentationLoadedEvent, as the multi-place check does.
                    return this.limit == representationLoadedEvent.Item.Definition.Limit;
                }
            }
        }

        public sealed class IsOfferUpdatedOwnerDecorator : Decorator
        {
            public IsOfferUpdatedOwnerDecorator(TileObjectsOfferBehaviourBase behaviour, Composite<object> child)
                : base(new OwnerCondition { behaviour = behaviour }.Matches, child)
            {
            }

            internal sealed class OwnerCondition
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal bool Matches(object treeEvent)
                {
                    // The object cast forces a reference comparison. It is true only when the
                    // update's Owner is this behaviour's mediator, the same object
                    // UpdateOfferItemAction and CreateTileObjectAction set as Owner. It assumes a
                    // NotificationEvent carrying an OfferUpdatedNotification.
                    return (object)this.behaviour.Mediator == ((treeEvent as NotificationEvent).Notification as OfferUpdatedNotification).Owner;
                }
            }
        }

        public sealed class SetActiveAction : TreeAction
        {
            public SetActiveAction(TileObjectsOfferBehaviourBase behaviour, bool active)
                : base(new ActiveStep { behaviour = behaviour, active = active }.Execute)
            {
            }

            internal sealed class ActiveStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;
                internal bool active;

                internal void Execute(object treeEvent)
                {
                    // The event is ignored; the flag fixed at construction decides whether the
                    // mediator is switched on or off.
                    this.behaviour.Mediator.SetActiveInternal(this.active);
                }
            }
        }

        public sealed class UpdateOfferItemAction : TreeAction
        {
            public UpdateOfferItemAction(TileObjectsOfferBehaviourBase behaviour)
                : base(new UpdateStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class UpdateStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    // Assumes the event carries a set-item notification, as
                    // IsOfferSetItemDecorator checks.
                    UnityTileObjectPlaceOfferSetItemNotification setItemNotification = (treeEvent as NotificationEvent).Notification as UnityTileObjectPlaceOfferSetItemNotification;
                    // The controller is reached through the mediator's CustomMediator base, so
                    // Register must have run.
                    IController controller = ((CustomMediator<UnityTileObjectOfferMediator>)this.behaviour.Mediator).GetController();
                    OfferUpdateSingleNotification updateNotification = new OfferUpdateSingleNotification();
                    updateNotification.OfferItem = setItemNotification.OfferItem;
                    // Tagging the request with this mediator lets the owner check pick out updates
                    // that belong to this behaviour.
                    updateNotification.Owner = this.behaviour.Mediator;
                    controller.SendNotification((IControllerNotification)updateNotification);
                }
            }
        }

        public sealed class SetOfferItemAction : TreeAction
        {
            public SetOfferItemAction(TileObjectsOfferBehaviourBase behaviour)
                : base(new SetItemStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class SetItemStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    // Assumes an OfferUpdatedNotification, as IsOfferUpdatedDecorator checks.
                    OfferUpdatedNotification updatedNotification = (treeEvent as NotificationEvent).Notification as OfferUpdatedNotification;
                    // Overwrites the mediator's current offer item, so it always holds the latest
                    // update received.
                    this.behaviour.Mediator.CurrentOfferItem = updatedNotification.OfferItem;
                }
            }
        }

        public sealed class CreateTileObjectAction : TreeAction
        {
            public CreateTileObjectAction(TileObjectsOfferBehaviourBase behaviour)
                : base(new CreateStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class CreateStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    OfferUpdatedNotification updatedNotification = (treeEvent as NotificationEvent).Notification as OfferUpdatedNotification;
                    IController controller = ((CustomMediator<UnityTileObjectOfferMediator>)this.behaviour.Mediator).GetController();
                    PlayfieldTileObjectCreateNotification createNotification = new PlayfieldTileObjectCreateNotification();
                    // The `as` cast leaves Definition null when the looked-up value is not a
                    // TileObjectDefinition.
                    createNotification.Definition = updatedNotification.OfferItem.e().B() as TileObjectDefinition;
                    // Owner is set so the mediator can be matched against later notifications, as
                    // with the update request.
                    createNotification.Owner = this.behaviour.Mediator;
                    controller.SendNotification((IControllerNotification)createNotification);
                }
            }
        }

        public sealed class EndOfferAction : TreeAction
        {
            /// <summary>
            /// Accepts any IViewBehaviour, which lets the item behaviour's cancel branch reuse it.
            /// </summary>
            public EndOfferAction(IViewBehaviour behaviour)
                : base(new DisableStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class DisableStep
            {
                internal IViewBehaviour behaviour;

                internal void Execute(object treeEvent)
                {
                    ((INotifier)this.behaviour.View).NotifyObservers((IViewNotification)new UnityTileObjectPlaceOfferDisableNotification());
                }
            }
        }
        
        public sealed class LoadItemRepresentationAction : TreeAction
        {
            public LoadItemRepresentationAction(TileObjectsOfferBehaviourBase behaviour)
                : base(new LoadStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class LoadStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    // Assumes a NotificationEvent carrying a created notification, as
                    // IsTileObjectCreatedDecorator checks.
                    PlayfieldTileObjectCreatedNotification createdNotification = (treeEvent as NotificationEvent).Notification as PlayfieldTileObjectCreatedNotification;
                    // Hands the newly created tile object item to the mediator's
                    // FireRepresentationLoaded.
                    this.behaviour.Mediator.FireRepresentationLoaded(createdNotification.TileObjectItem);
                }
            }
        }

        public sealed class UnloadItemRepresentationAction : TreeAction
        {
            public UnloadItemRepresentationAction(TileObjectsOfferBehaviourBase behaviour)
                : base(new UnloadStep { behaviour = behaviour }.Execute)
            {
            }

            internal sealed class UnloadStep
            {
                internal TileObjectsOfferBehaviourBase behaviour;

                internal void Execute(object treeEvent)
                {
                    // Ignores the event and only calls the mediator's CreateItem.
                    this.behaviour.Mediator.CreateItem();
                }
            }
        }

        /// <summary>
        /// Set by Register or other code in the same assembly; read by View, A() and every action
        /// above.
        /// </summary>
        public UnityTileObjectOfferMediator Mediator { get; internal set; }

        public sealed class StartEditOfferedItemAction : TreeAction
        {
            /// <summary>
            /// The options array is passed unchanged into the edit notification.
            /// </summary>
            public StartEditOfferedItemAction(IViewBehaviour behaviour, ViewEventAction[] options)
                : base(new StartEditStep { behaviour = behaviour, options = options }.Execute)
            {
            }

            internal sealed class StartEditStep
            {
                internal IViewBehaviour behaviour;
                internal ViewEventAction[] options;

                internal void Execute(object treeEvent)
                {
                    // Assumes a RepresentationLoadedEvent.
                    RepresentationLoadedEvent representationLoadedEvent = treeEvent as RepresentationLoadedEvent;
                    IView focusView = this.behaviour.View;
                    UnityCameraFocusTileObjectNotification focusNotification = new UnityCameraFocusTileObjectNotification();
                    // Both notifications use `as TileObjectItem`, so an item of another type
                    // reaches them as null.
                    focusNotification.TileObjectItem = representationLoadedEvent.Item as TileObjectItem;
                    // The focus notification goes out first with a 0.3 duration, and the edit
                    // set-item notification follows on the same view.
                    focusNotification.Duration = 0.3f;
                    ((INotifier)focusView).NotifyObservers((IViewNotification)focusNotification);
                    IView editView = this.behaviour.View;
                    UnityTileObjectEditSetItemNotification editNotification = new UnityTileObjectEditSetItemNotification();
                    editNotification.Item = representationLoadedEvent.Item as TileObjectItem;
                    editNotification.Options = this.options;
                    ((INotifier)editView).NotifyObservers((IViewNotification)editNotification);
                }
            }
        }
        
        /// <summary>
        /// Returns the same view as View, read through the mediator's CustomMediator base.
        /// </summary>
        public IView A()
        {
            return ((CustomMediator<UnityTileObjectOfferMediator>)this.Mediator).GetView();
        }
    }
}
