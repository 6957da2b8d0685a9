using System.Diagnostics;
using Common.Mvc;
using Common.Tree;
using Life.Model;
using Life.Model.Data;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Repräsentiert ein Verhalten für einen Figur innerhalb eines Storyboards im Spiel.
    /// </summary>
    public abstract class CitizenStoryEntityBehaviourBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnityCitizenStoryMediator _mediator;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private QuestItem _questItem;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CharacterItem _characterItem;

		/// <summary>
		/// Returns the root behaviour tree.
		/// </summary>
		public abstract Composite<object> BehaviourTree();

        #region Properties

		/// <summary>
		/// Returns the <see cref="UnityCitizenStoryMediator"/> instance.
		/// </summary>
		public UnityCitizenStoryMediator Mediator
        {
            get { return _mediator; }
            set { _mediator = value; }
        }

		/// <summary>
		/// Returns the <see cref="QuestItem"/> instance.
		/// </summary>
		public QuestItem QuestItem
        {
            get { return _questItem; }
            set { _questItem = value; }
        }

        public CharacterItem CharacterItem
        {
            get { return _characterItem; }
            set { _characterItem = value; }
        }

        #endregion

        #region Nested Decorator Classes

		/// <summary>
		/// Wertet aus, ob sich eine Story im Storyboard geändert hat.
		/// </summary>
		public sealed class IsChangedQuestParentDecorator : Decorator
        {
            public IsChangedQuestParentDecorator(CitizenStoryEntityBehaviourBase behaviour, Composite<object> decorated)
                : base(context =>
                {
                    // The cast assumes the tree only reaches this decorator for a
                    // QuestViewStateChangedNotification; any other context or notification type
                    // makes the cast yield null and the member access throw.
                    var notification = (context as NotificationEvent).Notification as QuestViewStateChangedNotification;
                    // Reference comparison: only the exact QuestItem instance assigned to this
                    // behaviour matches, not an equal copy.
                    return notification.QuestItem == behaviour.QuestItem;
                }, decorated)
            {
            }
        }

		/// <summary>
		/// Wertet aus, ob es sich um die richtigen ViewState für die Story handelt. 
		/// </summary>
		public sealed class IsQuestViewStateDecorator : Decorator
        {
            public IsQuestViewStateDecorator(CitizenStoryEntityBehaviourBase behaviour, QuestViewState state, Composite<object> decorated)
                : base(context => state == behaviour.QuestItem.QuestViewState, decorated)
            {
            }
        }

		/// <summary>
		/// Wertet aus, ob das aktuelle QuestItem ein Outro hat.
		/// </summary>
		public sealed class HasQuestItemOutroDecorator : Decorator
        {
            public HasQuestItemOutroDecorator(CitizenStoryEntityBehaviourBase behaviour, Composite<object> decorated)
                : base(context => !string.IsNullOrEmpty(behaviour.QuestItem.Definition.QuestLocalizationOutroTag), decorated)
            {
            }
        }

		/// <summary>
		/// Wertet aus, ob das selektierte Icon zum Charakter dieses Verhaltens gehört.
		/// </summary>
		public class IsSelectedIconParentDecorator : Decorator
        {
            public IsSelectedIconParentDecorator(CitizenStoryEntityBehaviourBase behaviour, Composite<object> decorated)
                : base(context =>
                {
                    // As with quest changes, this relies on the tree routing only
                    // UnityIngameIconSelectedNotification here; another notification type would
                    // leave the cast null and throw.
                    var notification = (context as NotificationEvent).Notification as UnityIngameIconSelectedNotification;
                    // The selected icon is matched by reference against this behaviour's
                    // CharacterItem.
                    return behaviour.CharacterItem == notification.Item;
                }, decorated)
            {
            }
        }

		/// <summary>
		/// Wertet aus, ob das ParentItem der <see cref="UserRewardedNotification"/> das aktuelle <see cref="QuestItem"/> ist.
		/// </summary>
		public sealed class IsUserRewardedParentStoryDecorator : Decorator
        {
            public IsUserRewardedParentStoryDecorator(CitizenStoryEntityBehaviourBase behaviour, Composite<object> decorated)
                : base(context =>
                {
                    // Requires a UserRewardedNotification in the context; the match is by
                    // reference against ParentItem.
                    var notification = (context as NotificationEvent).Notification as UserRewardedNotification;
                    return behaviour.QuestItem == notification.ParentItem;
                }, decorated)
            {
            }
        }

        #endregion

        #region Nested Action Classes

		/// <summary>
		/// Entfernt die Story des aktuellen <see cref="QuestItem"/> vom Storyboard.
		/// </summary>
		public sealed class RemoveCitizenStoryEntityAction : TreeAction
        {
            public RemoveCitizenStoryEntityAction(CitizenStoryEntityBehaviourBase behaviour)
                : base(context => behaviour.Mediator.RemoveCitizenStoryEntity(behaviour.QuestItem))
            {
            }
        }

		/// <summary>
		/// Fügt einen Charakter zum Storyboard hinzu.
		/// </summary>
		public sealed class AddCharacterAction : TreeAction
        {
            public AddCharacterAction(CitizenStoryEntityBehaviourBase behaviour, string citizenBehaviour)
                : base(context => behaviour.Mediator.GetView().NotifyObservers(new UnityCitizenAddNotification(behaviour.CharacterItem, citizenBehaviour)))
            {
            }
        }

		/// <summary>
		/// Löscht einen Charakter vom Storyboard.
		/// </summary>
		public sealed class RemoveCharacterAction : TreeAction
        {
            public RemoveCharacterAction(CitizenStoryEntityBehaviourBase behaviour)
                : base(context => behaviour.Mediator.GetView().NotifyObservers(new UnityCitizenRemoveNotification(behaviour.CharacterItem)))
            {
            }
        }

		/// <summary>
		/// Fügt ein Bubble zum Storyboard hinzu.
		/// </summary>
		public sealed class AddIconAction : TreeAction
        {
            public AddIconAction(CitizenStoryEntityBehaviourBase behaviour, string asset)
                : base(context =>
                {
                    // The view is resolved from the mediator on every run, so a replaced view is
                    // picked up.
                    IView view = behaviour.Mediator.GetView();
                    var notification = new UnityIngameIconSetNotification();
                    notification.Item = behaviour.CharacterItem;
                    notification.Asset = asset;
                    view.NotifyObservers(notification);
                })
            {
            }
        }

		/// <summary>
		/// Löscht ein Bubble vom Storyboard.
		/// </summary>
		public sealed class RemoveIconAction : TreeAction
        {
            public RemoveIconAction(CitizenStoryEntityBehaviourBase behaviour)
                : base(context =>
                {
                    IView view = behaviour.Mediator.GetView();
                    var notification = new UnityIngameIconRemoveNotification();
                    notification.Item = behaviour.CharacterItem;
                    view.NotifyObservers(notification);
                })
            {
            }
        }

		/// <summary>
		/// Löst eine OneShot Animation an der Position des Charakters aus.
		/// </summary>
		public sealed class OneShotIconAction : TreeAction
        {
            public OneShotIconAction(CitizenStoryEntityBehaviourBase behaviour, string asset)
                : base(context =>
                {
                    // The animation is skipped silently when the character has no display object,
                    // since its position is needed.
                    if (behaviour.Mediator.Facade.RepresentationManager.HasDisplayObject(behaviour.CharacterItem))
                    {
                        // Position is copied into the notification at this moment; later movement
                        // of the character does not affect it.
                        IDisplayObject displayObject = behaviour.Mediator.Facade.RepresentationManager.GetDisplayObject(behaviour.CharacterItem);
                        IView view = behaviour.Mediator.GetView();
                        var notification = new UnityIngameIconOneShotNotification();
                        notification.Position = displayObject.Position;
                        notification.Asset = asset;
                        view.NotifyObservers(notification);
                    }
                })
            {
            }
        }

		/// <summary>
		/// Öffnet ein <see cref="QuestItem"/> für das aktuelle Story.
		/// </summary>
		public sealed class OpenQuestItemAction : TreeAction
        {
            public OpenQuestItemAction(CitizenStoryEntityBehaviourBase behaviour, string asset)
                : base(context =>
                {
                    IView view = behaviour.Mediator.GetView();
                    var notification = new UnityOpenQuestItemNotification();
                    notification.QuestItem = behaviour.QuestItem;
                    notification.Asset = asset;
                    view.NotifyObservers(notification);
                })
            {
            }
        }

        /// <summary>
        /// Löst eine OneShot Animation mit der Belohnung an der Position des Charakters aus.
        /// </summary>
        public sealed class OneShotRewardIconAction : TreeAction
        {
            public OneShotRewardIconAction(CitizenStoryEntityBehaviourBase behaviour, string asset)
                : base(context =>
                {
                    // Must run inside a UserRewardedNotification event; the reward value is taken
                    // from that notification.
                    var rewarded = (context as NotificationEvent).Notification as UserRewardedNotification;
                    var data = new ViewCustomDataSet();
                    // The data key comes from EncryptedStrings and is expected to match the key
                    // the view reads back.
                    data.Add(EncryptedStrings.RewardedDataKey(), rewarded.Rewarded);
                    // Unlike OneShotIconAction there is no Contains check, so the character must
                    // already have a display object when this runs.
                    IDisplayObject displayObject = behaviour.Mediator.Facade.RepresentationManager.GetDisplayObject(behaviour.CharacterItem);
                    IView view = behaviour.Mediator.GetView();
                    var notification = new UnityIngameIconOneShotNotification();
                    notification.Position = displayObject.Position;
                    notification.Asset = asset;
                    notification.Data = data;
                    view.NotifyObservers(notification);
                })
            {
            }
        }

        #endregion
    }
}
