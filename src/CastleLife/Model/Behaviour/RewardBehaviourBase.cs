/*
 * Supplies the building blocks for reward popup behaviour trees. Decorators test a
 * QuestTaskFinishedNotification or a social publish result, and actions forward to the reward
 * mediator. Most finished-task checks read the notification's parent quest and task definition,
 * and the open actions pass both on to the mediator. A subclass supplies Root, and Mediator must
 * be set before any node runs.
 */
using System;
using Common.Linq;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{
	public abstract class RewardBehaviourBase
	{
		#region Comparison schemes

		internal sealed class HasQuestTaskFinishedRewardsDecorator : Decorator
		{
			public HasQuestTaskFinishedRewardsDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// Fails at once when FinishRewards is null. Otherwise it passes when Extensions.A,
				// given the rewards and the parent quest's Manager, returns at least one element.
				return notification.TaskDefinition.FinishRewards != null &&
				       Common.Linq.Enumerable.Any<RewardDefinition>(Life.Model.Extensions.A(notification.TaskDefinition.FinishRewards,
					       ((EntityItemBase)notification.ParentQuestItem).Manager));
			}
		}

		internal sealed class IsFinishedTaskAchievementItemDecorator : Decorator
		{
			public IsFinishedTaskAchievementItemDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// A missing parent quest fails the check instead of reaching c().
				return null != notification.ParentQuestItem && notification.ParentQuestItem.c().Family == Family.QuestAchievement;
			}
		}

		internal sealed class IsFinishedTaskQuestAssetNameDecorator : Decorator
		{
			private string asset;

			public IsFinishedTaskQuestAssetNameDecorator(string asset, Composite<object> child)
				: base(child)
			{
				this.asset = asset;
			}

			protected override bool Check(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// The static string.Equals compares ordinally and accepts nulls, so a null
				// configured asset matches only a null quest asset.
				return string.Equals(this.asset, notification.ParentQuestItem.c().Asset);
			}
		}

		internal sealed class IsFinishedTaskQuestContainedInMappingTableDecorator : Decorator
		{
			private RewardBehaviourBase behaviour;

			public IsFinishedTaskQuestContainedInMappingTableDecorator(RewardBehaviourBase behaviour, Composite<object> child)
				: base(child)
			{
				this.behaviour = behaviour;
			}

			protected override bool Check(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// Passes when the mediator reports that the parent quest and task have an entry in
				// its achievement mapping.
				return this.behaviour.Mediator.HasGooglePlayGamesAchievement(notification.ParentQuestItem, notification.TaskDefinition);
			}
		}

		internal sealed class IsRewardPublishedParentDecorator : Decorator
		{
			private RewardBehaviourBase behaviour;

			public IsRewardPublishedParentDecorator(RewardBehaviourBase behaviour, Composite<object> child)
				: base(child)
			{
				this.behaviour = behaviour;
			}

			protected override bool Check(object arguments)
			{
				SocialPublishedNotification notification =
					(arguments as NotificationEvent).Notification as SocialPublishedNotification;
				// A reference comparison, so only publish results raised by this behaviour's
				// mediator pass.
				return (object)this.behaviour.Mediator == notification.Parent;
			}
		}

		#endregion

		#region Actions

		internal sealed class OpenAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			private string asset;

			public OpenAction(RewardBehaviourBase behaviour, string asset)
			{
				this.behaviour = behaviour;
				this.asset = asset;
			}

			protected override void Execute(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// Passes the parent quest, the task and the popup asset fixed at construction to
				// Mediator.Enqueue.
				this.behaviour.Mediator.Enqueue(notification.ParentQuestItem, notification.TaskDefinition, this.asset);
			}
		}

		internal sealed class OpenMappedAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			public OpenMappedAction(RewardBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				QuestTaskFinishedNotification notification =
					(arguments as NotificationEvent).Notification as QuestTaskFinishedNotification;
				// Unlocks the mapped achievement for this quest and task instead of opening a
				// popup.
				this.behaviour.Mediator.UnlockGooglePlayGamesAchievement(notification.ParentQuestItem, notification.TaskDefinition);
			}
		}

		internal sealed class CloseAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			public CloseAction(RewardBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.Close();
			}
		}

		internal sealed class PublishAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			public PublishAction(RewardBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.Share();
			}
		}

		internal sealed class RewardPublishedAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			public RewardPublishedAction(RewardBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				// After a successful publish the mediator is told to Enter. After a failed one it
				// is told to Clear.
				this.behaviour.Mediator.Enter();
			}
		}

		internal sealed class RewardPublishFailedAction : TreeAction
		{
			private RewardBehaviourBase behaviour;

			public RewardPublishFailedAction(RewardBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.Clear();
			}
		}

		#endregion

		#region Implementation

		public abstract Composite<object> Root { get; }

		/// <summary>
		/// Every action and the mapping and parent checks dereference Mediator, so it must be set
		/// before the tree runs.
		/// </summary>
		public CastleLife.View.UnityRewardMediator Mediator { get; set; }

		#endregion
	}
}
