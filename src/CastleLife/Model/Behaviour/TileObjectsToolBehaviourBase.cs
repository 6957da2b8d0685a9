/*
 * Base class for the tile object tool behaviour. It exposes the HUD tool mediator as View, adapts
 * it to IViewBehaviour, and supplies the tree nodes that derived tool trees are built from. The
 * nodes share two pieces of mediator state: Active, and TileObject, which is the item being
 * edited. StartEditItemAction sets TileObject from an action-state notification,
 * HasNoEditItemDecorator only lets new edits through while it is null, and EndEditItemAction
 * clears it and sends an EditExitEvent to that item. RequestEditFocusedItemAction asks the first
 * selected root item to enter edit through the controller.
 */
using Common.Math;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;
using System;
using CastleLife.View;

namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Derived classes supply AssetBehaviour; every node here reads View when it runs, not when it
    /// is constructed.
    /// </summary>
    public abstract class TileObjectsToolBehaviourBase : IViewBehaviour
    {
        //---------------------------------------------------------------
        // CustomProperties / IViewBehaviour
        //---------------------------------------------------------------
        public abstract Composite<object> AssetBehaviour { get; }

        /// <summary>
        /// Must be set before any tree node runs; every node's lambda dereferences it and would
        /// throw a NullReferenceException if it is still null.
        /// </summary>
        public CastleLife.View.UnityHudToolMediator View { get; set; }

        /// <summary>
        /// Resolved from the mediator on each access, so it follows whatever the mediator returns
        /// at that moment.
        /// </summary>
        public IView BehaviourView
        {
            get { return View.GetView(); }
        }

        /// <summary>
        /// Explicit interface implementation that routes IViewBehaviour.View to the resolved view
        /// instead of the mediator.
        /// </summary>
        IView IViewBehaviour.View { get { return BehaviourView; } }

        //---------------------------------------------------------------
        // Custom Classes
        //---------------------------------------------------------------
        internal class IsActiveChoice : Choice
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public IsActiveChoice(TileObjectsToolBehaviourBase behaviour, Composite<object> activeComposite, Composite<object> inactiveComposite)
                : base(behaviourTreeEventArgs => behaviour.View.Active, activeComposite, inactiveComposite)
            {
            }
        }
        //---------------------------------------------------------------

        internal class HasNoEditItemDecorator : Decorator
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public HasNoEditItemDecorator(TileObjectsToolBehaviourBase behaviour, Composite<object> child)
                : base(behaviourTreeEventArgs => null == behaviour.View.TileObject, child)
            {
            }
        }
        //---------------------------------------------------------------

        internal class IsInsideOwningZonesDecorator : Decorator
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public IsInsideOwningZonesDecorator(TileObjectsToolBehaviourBase behaviour, Composite<object> child)
                : base(behaviourTreeEventArgs =>
                {
                    // The proxy is looked up again on every evaluation rather than cached.
                    var zones = behaviour.View.GetProxy<PlayfieldProxy>().D<TileObjectItem>();

                    // Defaults to false, so the child never runs when the list is empty.
                    var result = false;
                    
                    // Only the first entry is checked; any later entries are ignored.
                    if (zones.Count > 0)
                    {
                        // Indexing is safe here because Count was checked above.
                        var tileObjectItem = zones[0];
                        var zoneSelected = behaviour.View.GetProxy<PlayfieldProxy>().Playfield;
                        // The decorator's result is whatever A returns for the proxy's Playfield.
                        result = tileObjectItem.A(zoneSelected);
                    }

                    // A false result stops the child, so no edit request is sent.
                    return result;
                }, child)
            {
            }
        }

        /// <summary>
        /// Checks for null, then the event type, then the notification type; each test guards the
        /// cast in the one after it.
        /// </summary>
        internal class IsEditItemFinishedDecorator : Decorator
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public IsEditItemFinishedDecorator(Composite<object> child)
                : base(behaviourTreeEventArgs => behaviourTreeEventArgs != null
                    && behaviourTreeEventArgs is NotificationEvent
                    && (behaviourTreeEventArgs as NotificationEvent).Notification is UnityTileObjectEditItemFinishedNotification, child)
            {
            }
        }

        /// <summary>
        /// Writes the mediator's Active flag, which IsActiveChoice reads to pick between its two
        /// subtrees.
        /// </summary>
        internal sealed class SetActiveAction : TreeAction
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public SetActiveAction(TileObjectsToolBehaviourBase behaviour, bool active)
                : base(behaviourTreeEventArgs =>
                {
                    // The flag is fixed when the action is constructed; the event argument is
                    // ignored.
                    behaviour.View.Active = active;
                })
            {
            }
        }

        /// <summary>
        /// Sends the edit-enter request to the selected item rather than setting TileObject
        /// directly; TileObject is set later by StartEditItemAction.
        /// </summary>
        internal sealed class RequestEditFocusedItemAction : TreeAction
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public RequestEditFocusedItemAction(TileObjectsToolBehaviourBase behaviour)
                : base(behaviourTreeEventArgs =>
                {
                    // Reads the current root-item selection from the playfield proxy.
                    var selection = behaviour.View.GetProxy<PlayfieldProxy>().D<RootItem>();

                    // With an empty selection nothing is sent and the action does nothing.
                    if (0 < selection.Count)
                    {
                        // Only the first selected item receives EditEnterEvent.
                        behaviour.View.GetController().SendNotification(new BehaviourFireEventRegisteredNotification()
                        {
                            BehaviourActor = selection[0],
                            BehaviourTreeEvent = new EditEnterEvent()
                        });
                    }
                })
            {
            }
        }

        /// <summary>
        /// Records the item being edited. Only valid under a decorator that has matched a
        /// PlayfieldTileObjectActionStateChangedNotification.
        /// </summary>
        internal sealed class StartEditItemAction : TreeAction
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public StartEditItemAction(TileObjectsToolBehaviourBase behaviour)
                : base(behaviourTreeEventArgs =>
                {
                    // For any other event either cast yields null and the next line throws.
                    var notification = ((behaviourTreeEventArgs as NotificationEvent).Notification as PlayfieldTileObjectActionStateChangedNotification);
                    // Once set, HasNoEditItemDecorator blocks further edit starts until
                    // EndEditItemAction clears it.
                    behaviour.View.TileObject = notification.TileObjectItem;
                })
            {
            }
        }

        /// <summary>
        /// Ends the current edit and tells that item to leave edit mode.
        /// </summary>
        internal sealed class EndEditItemAction : TreeAction
        {
            //---------------------------------------------------------------
            // Constructor
            //---------------------------------------------------------------
            public EndEditItemAction(TileObjectsToolBehaviourBase behaviour)
                : base(behaviourTreeEventArgs =>
                {
                    // With no edit item this does nothing, so repeated calls send only one exit
                    // event.
                    if (null != behaviour.View.TileObject)
                    {
                        var item = behaviour.View.TileObject;
                        // Cleared before the notification is sent, so any nested call made while
                        // sending already sees null and sends no second EditExitEvent.
                        behaviour.View.TileObject = null;

                        // The exit event goes to the item that was being edited, captured before
                        // the field was cleared.
                        behaviour.View.GetController().SendNotification(new BehaviourFireEventRegisteredNotification()
                        {
                            BehaviourActor = item,
                            BehaviourTreeEvent = new EditExitEvent()
                        });
                    }
                })
            {
            }
        }
    }
}
