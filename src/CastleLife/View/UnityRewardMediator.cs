/*
 * Shows reward popups for finished quest tasks. It feeds notifications and view events into a
 * queued tree executer over the behaviour's root, and the behaviour calls Enqueue, Close, Share
 * and the Google Play Games helpers. Each Enqueue adds both a RewardVO to a FIFO queue used for
 * sharing and a popup to a view list used for display. Only the first popup loads its resources
 * when opened, and the others load one at a time as Close removes the last. After each share
 * result the front RewardVO is dequeued, and if more remain Share runs again.
 */
using Common.Linq;
using Common.Mvc;
using Common.Utility;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.View;
using System.Collections.Generic;

namespace CastleLife.View
{
	public sealed class UnityRewardMediator
		: UnityMediator<UnityRewardMediator>
	{
		/// <summary>
		/// Holds the arguments of one Enqueue call, read in FIFO order by the share callback.
		/// </summary>
		private struct RewardVO
		{
			public QuestItem QuestItem;
			public TaskDefinition TaskDefinition;

			public string Asset;
		}

		private readonly Model.Behaviour.RewardBehaviourBase behaviour;

		private readonly GooglePlayGamesService googlePlayGamesService;

		/// <summary>
		/// Maps quest definition ids to achievement id strings. When it is null, achievement
		/// lookups return false or do nothing.
		/// </summary>
		private readonly Dictionary<uint, string> googlePlayGamesAchievementsMapping;

		private QueuedTreeExecuter treeExecuter;

		private readonly Queue<RewardVO> rewardVOs =
			new Queue<RewardVO>();

		/// <summary>
		/// Display stack for reward popups, where Close always takes the last entry.
		/// </summary>
		private List<UnityUISimpleViewComponent> viewComponents =
			new List<UnityUISimpleViewComponent>();

		private readonly uint[] rewardedCategoryDefinitions = { 5753 };

		private const string I18nLevelUpTitle = "social_reward_level_up_title";

		private const string I18nLevelUpInfo = "social_reward_level_up_info";

		public UnityRewardMediator(
			Model.Behaviour.RewardBehaviourBase behaviour,
			GooglePlayGamesService googlePlayGamesService,
			Dictionary<uint, string> googlePlayGamesAchievementsMapping)
		{
			this.behaviour = behaviour;

			this.googlePlayGamesService = googlePlayGamesService;

			this.googlePlayGamesAchievementsMapping = googlePlayGamesAchievementsMapping;
		}

		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(
				this,
				new[] {
					QuestTaskFinishedNotification.ID,
					SocialPublishedNotification.ID
				});
		}

		public override void HandleNotification(IViewNotification notification)
		{
			if (null != treeExecuter)
			{
				treeExecuter.ExecTree(new NotificationEvent
				{
					Notification = notification
				});
			}
		}

		public override void OnRegister()
		{
			behaviour.Mediator = this;

			treeExecuter = new QueuedTreeExecuter(
				new TreeExecuter(
					behaviour.Root),
					ExecuteRewardCommand);

			base.OnRegister();
		}

		private void ExecuteRewardCommand(QueuedTreeExecuter executer)
		{
			if (!executer.IsQueueEmpty)
				executer.Exec();
		}

		private void OnViewEvent(object sender, ViewEventArguments args)
		{
			treeExecuter.ExecTree(args);
		}

		/// <summary>
		/// Only the quest's definition id is checked, and taskDefinition plays no part in the
		/// answer.
		/// </summary>
		internal bool HasGooglePlayGamesAchievement(
			QuestItem questItem,
			TaskDefinition taskDefinition)
		{
			if (null == googlePlayGamesAchievementsMapping)
				return false;

			if (googlePlayGamesAchievementsMapping.ContainsKey(
				questItem.Definition.Id))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Records the reward for later sharing and builds its popup in the same call.
		/// </summary>
		internal void Enqueue(
			QuestItem questItem,
			TaskDefinition taskDefinition,
			string asset)
		{
			rewardVOs.Enqueue(new RewardVO
			{
				QuestItem = questItem,
				TaskDefinition = taskDefinition,

				Asset = asset
			});

			OpenReward(questItem, taskDefinition, asset);
		}

		/// <summary>
		/// Unlocks only when the service and the mapping both exist, the quest id is mapped, and
		/// the service is signed in. Otherwise it returns silently.
		/// </summary>
		internal void UnlockGooglePlayGamesAchievement(
			QuestItem questItem,
			TaskDefinition taskDefinition)
		{
			if (null == googlePlayGamesService ||
				null == googlePlayGamesAchievementsMapping)
			{
				return;
			}

			if (googlePlayGamesAchievementsMapping.ContainsKey(
				questItem.Definition.Id) &&
				googlePlayGamesService.SignedIn)
			{
				var achievementId =
					googlePlayGamesAchievementsMapping[
						questItem.Definition.Id];

				googlePlayGamesService.Unlock(
					achievementId,
					OnGooglePlayGamesAchievementUnlockedCallback);
			}
		}

		/// <summary>
		/// Disposes the most recently added popup, then loads the new last one. For example, with
		/// popups A, B and C where only A was initialized, Close disposes C and initializes B. On
		/// an empty list it does nothing.
		/// </summary>
		internal void Close()
		{
			if (0 < viewComponents.Count)
			{
				var viewComponent = viewComponents.Last();

				viewComponent.OnEvent -= OnViewEvent;

				viewComponent.Dispose();

				viewComponents.Remove(viewComponent);

				if (0 < viewComponents.Count)
				{
					viewComponents.Last().InitializeResources();
				}
			}
		}

		/// <summary>
		/// Does nothing when no RewardVO is pending. Otherwise the result is handled by
		/// OnSocialResultCallback.
		/// </summary>
		internal void Share()
		{
			if (0 < rewardVOs.Count)
			{
				this.GetController().SendNotification(
					new SocialPublishMessageNotification
					{
						Parent = this,

						Network = SocialNetwork.Facebook,

						PublishEntity = new SocialPublishEntity
						{
							Message = ViewProxy.I18n.Get(
								Model.UnityI18nKeys.SocialLevelProgressMsg),

							LinkName = ViewProxy.I18n.Get(
								Model.UnityI18nKeys.SocialLinkLevelProgressName),

							Caption = ViewProxy.I18n.WorldParameters[
								Model.UnityI18nKeys.SocialGroupmateCaption] as string
						},
						Callback = result =>
						{
							OnSocialResultCallback(result);
						}
					});
			}
		}

		internal void Enter()
		{
		}

		internal void Clear()
		{
		}

		/// <summary>
		/// The popup gets both the quest item and the task definition as custom data. Its resources
		/// load only if it is the sole popup, so the first Enqueue shows at once and later ones
		/// wait for Close.
		/// </summary>
		private void OpenReward(QuestItem questItem, TaskDefinition taskDefinition, string asset)
		{
			var viewComponent = new UnityUISimpleViewComponent(
				Facade,
				Model.UnityAssetKeys.TemplatePrefix + asset,
				new UnityUISimpleViewComponent.Settings
				{
					Callback = OnViewEvent
				});

			viewComponent.SetCustomData(
				new ViewCustomDataSet
				{
					{
						Model.UnityViewKeys.Item,
						questItem
					},
					{
						Model.UnityViewKeys.Task,
						taskDefinition
					}
				});

			viewComponents.Add(viewComponent);

			if (1 == viewComponents.Count)
			{
				viewComponent.InitializeResources();
			}
		}

		/// <summary>
		/// Removes the front RewardVO. If more remain, Share is called straight away, which chains
		/// one post per pending reward.
		/// </summary>
		private void Dequeue()
		{
			rewardVOs.Dequeue();

			if (0 < rewardVOs.Count)
			{
				Share();
			}
		}

		private static void OnGooglePlayGamesAchievementUnlockedCallback(bool success)
		{
		}

		/// <summary>
		/// The front RewardVO is only peeked here, because Dequeue removes it afterwards whether or
		/// not sharing succeeded.
		/// </summary>
		private void OnSocialResultCallback(SocialResult result)
		{
			if(SocialResult.Success == result)
			{
				var rewardVO = rewardVOs.Peek();

				// Uses the same category filter as quest sharing, applied to the task's Rewards.
				var rewardDefinitions = new List<RewardDefinition>(
					from reward in rewardVO.TaskDefinition.Rewards
					where
						null != (reward.GainDefinition as ResourceDefinition) &&
						rewardedCategoryDefinitions.Any(definition =>
							(reward.GainDefinition as ResourceDefinition).ResourceCategoryDefinitions.Contains(
								ViewProxy.Definitions.Categories.Get(definition)))
					select reward);

				this.GetController().SendNotification(
					new PlayerRewardsNotification
					{
						RewardDefinitions = rewardDefinitions,

						Factor = 0.1f,

						ParentItem = rewardVO.QuestItem
					});
			}

			Dequeue();
		}
	}
}
