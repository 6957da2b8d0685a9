using System;
using Common.Tree;
using Common.Linq;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Citizen main behaviour base.
    /// </summary>
    public abstract class CitizenMainBehaviourBase
    {
        /// <summary>
        /// Gets the tree.
        /// </summary>
        public abstract Composite<object> BehaviourTree();

        /// <summary>
        /// Gets or sets the citizen representation mediator.
        /// </summary>
        public UnityCitizenRepresentationMediator Mediator { get; set; }

        #region Conditionals

        /// <summary>
        /// Notification is IsCitizenAdd.
        /// </summary>
        public sealed class IsCitizenAddDecorator : Decorator
        {
            public IsCitizenAddDecorator(Composite<object> child)
                : base(IsCitizenAddNotification, child)
            {
            }

            /// <summary>
            /// If object is NotificationEvent It sets the check to NotificationEvent.Notification is IsCitizenAdd.
            /// </summary>
            /// <param name="item">Item.</param>
            private static bool IsCitizenAddNotification(object item)
            {
                // Each Decorator is matched on the concrete notification type inside a
                // NotificationEvent; anything else, including null, fails.
                return item != null && item is NotificationEvent && (item as NotificationEvent).Notification is UnityCitizenAddNotification;
            }
        }

        /// <summary>
        /// Notification is IsCitizenRemove.
        /// </summary>
        public sealed class IsCitizenRemoveDecorator : Decorator
        {
            public IsCitizenRemoveDecorator(Composite<object> child)
                : base(IsCitizenRemoveNotification, child)
            {
            }

            /// <summary>
            /// If object is NotificationEvent It sets the check to NotificationEvent.Notification is IsCitizenRemove.
            /// </summary>
            /// <param name="item">Item.</param>
            private static bool IsCitizenRemoveNotification(object item)
            {
                return item != null && item is NotificationEvent && (item as NotificationEvent).Notification is UnityCitizenRemoveNotification;
            }
        }

        /// <summary>
        /// Notification is IsChangeCitizenBehaviour.
        /// </summary>
        public sealed class IsCitizenChangeBehaviourDecorator : Decorator
        {
            public IsCitizenChangeBehaviourDecorator(Composite<object> child)
                : base(IsCitizenChangeBehaviourNotification, child)
            {
            }

            /// <summary>
            /// If object is NotificationEvent It sets the check to NotificationEvent.Notification is IsChangeCitizenBehaviour.
            /// </summary>
            /// <param name="item">Item.</param>
            private static bool IsCitizenChangeBehaviourNotification(object item)
            {
                return item != null && item is NotificationEvent && (item as NotificationEvent).Notification is UnityCitizenChangeBehaviourNotification;
            }
        }

        /// <summary>
        /// Notification is IsOneShotCitizenBehaviour.
        /// </summary>
        public sealed class IsCitizenOneShotBehaviourDecorator : Decorator
        {
            public IsCitizenOneShotBehaviourDecorator(Composite<object> child)
                : base(IsCitizenOneShotBehaviourNotification, child)
            {
            }

            /// <summary>
            /// If object is NotificationEvent It sets the check to NotificationEvent.Notification is IsOneShotCitizenBehaviour.
            /// </summary>
            /// <param name="item">Item.</param>
            private static bool IsCitizenOneShotBehaviourNotification(object item)
            {
                return item != null && item is NotificationEvent && (item as NotificationEvent).Notification is UnityCitizenOneShotBehaviourNotification;
            }
        }

        #endregion

        /// <summary>
        /// Action to update the map data.
        /// </summary>
        public sealed class UpdateMapDataAction : TreeAction
        {
            public UpdateMapDataAction(CitizenMainBehaviourBase behaviour)
                : base(o => UpdateMapData(behaviour, o))
            {
            }

            /// <summary>
            /// Updates the map data.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="enterFrame">Enter frame.</param>
            private static void UpdateMapData(CitizenMainBehaviourBase behaviour, object enterFrame)
            {
                // Assumes Mediator is set before the tree runs; these actions do not check it.
                behaviour.Mediator.UpdateMapData();
            }
        }

        /// <summary>
        /// Action to add citizen.
        /// </summary>
        public sealed class AddCitizenAction : TreeAction
        {
            public AddCitizenAction(CitizenMainBehaviourBase behaviour)
                : base(o => AddCitizen(behaviour, o))
            {
            }

            /// <summary>
            /// Adds a citizen to the map.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="updateEvent">Update event.</param>
            private static void AddCitizen(CitizenMainBehaviourBase behaviour, object updateEvent)
            {
                // Runs only after IsCitizenAddDecorator has passed, so the casts here are not
                // checked again.
                UnityCitizenAddNotification notification = (updateEvent as NotificationEvent).Notification as UnityCitizenAddNotification;

                // The behaviour name carried by the notification is the citizen's first behaviour.
                behaviour.Mediator.AddCitizen(notification.CharacterItem, notification.Behaviour);
            }
        }

        /// <summary>
        /// Action to remove citizen.
        /// </summary>
        public sealed class RemoveCitizenAction : TreeAction
        {
            public RemoveCitizenAction(CitizenMainBehaviourBase behaviour)
                : base(o => RemoveCitizen(behaviour, o))
            {
            }

            /// <summary>
            /// Removes a citizen from the map.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="updateEvent">Update event.</param>
            private static void RemoveCitizen(CitizenMainBehaviourBase behaviour, object updateEvent)
            {
                UnityCitizenRemoveNotification notification = (updateEvent as NotificationEvent).Notification as UnityCitizenRemoveNotification;

                // Removal goes by the citizen item alone; no position is needed.
                behaviour.Mediator.RemoveCitizen(notification.CharacterItem);
            }
        }

        /// <summary>
        /// Action to change a behaviour on a citizen.
        /// </summary>
        public sealed class ApplyCitizenBehaviourAction : TreeAction
        {
            public ApplyCitizenBehaviourAction(CitizenMainBehaviourBase behaviour)
                : base(o => ApplyCitizenBehaviour(behaviour, o))
            {
            }

            /// <summary>
            /// Changes a citizen behaviour on the map.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="updateEvent">Update event.</param>
            private static void ApplyCitizenBehaviour(CitizenMainBehaviourBase behaviour, object updateEvent)
            {
                UnityCitizenChangeBehaviourNotification notification = (updateEvent as NotificationEvent).Notification as UnityCitizenChangeBehaviourNotification;

                // Switches the character to the given behaviour.
                behaviour.Mediator.ChangeCitizenBehaviour(notification.CharacterItem, notification.Behaviour);
            }
        }

        /// <summary>
        /// One shot action to play a behaviour on a citizen.
        /// </summary>
        public sealed class OneShotCitizenBehaviourAction : TreeAction
        {
            public OneShotCitizenBehaviourAction(CitizenMainBehaviourBase behaviour)
                : base(o => PlayOneShotCitizenBehaviour(behaviour, o))
            {
            }

            /// <summary>
            /// Plays a one shot citizen behaviour on the map.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="updateEvent">Update event.</param>
            private static void PlayOneShotCitizenBehaviour(CitizenMainBehaviourBase behaviour, object updateEvent)
            {
                UnityCitizenOneShotBehaviourNotification notification = (updateEvent as NotificationEvent).Notification as UnityCitizenOneShotBehaviourNotification;

                // Plays a behaviour once instead of replacing the current one.
                behaviour.Mediator.PlayOneShotCitizenBehaviour(notification.CharacterItem, notification.Behaviour);
            }
        }
    }
}
