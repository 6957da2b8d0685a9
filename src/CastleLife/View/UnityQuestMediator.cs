/*
 * Drives the quest book UI by feeding every registered notification, wrapped as a
 * NotificationEvent, and every view event into a queued tree executer built over the behaviour's
 * root. The behaviour receives this mediator in OnRegister and calls back into the internal Open,
 * Clear, Share and Can methods. At most one book view and one reward view exist at a time, while
 * item views pile up in a list until cleared. Notifications that arrive before OnRegister are
 * dropped because the executer is still null. Sharing posts to Facebook, and on success it sends
 * the quest's qualifying resource rewards with Factor 0.1.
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
	public sealed class UnityQuestMediator
		: UnityMediator<UnityQuestMediator>
	{
		private readonly Model.Behaviour.QuestBookBehaviourBase questBookBehaviour;

		/// <summary>
		/// Null until OnRegister, and HandleNotification checks for that. OnViewEvent does not
		/// check, so view events assume registration has already happened.
		/// </summary>
		private QueuedTreeExecuter treeExecuter;

		private UnityQuestBookViewComponent viewBookComponent;

		/// <summary>
		/// Filled by OpenItem. ClearReward removes only the story pages, and Clear removes
		/// everything.
		/// </summary>
		private readonly List<UnityQuestItemViewComponent> itemViewComponents =
			new List<UnityQuestItemViewComponent>();

		private UnityUISimpleViewComponent rewardViewComponent;

		/// <summary>
		/// Asset category ids whose resource rewards earn the sharing bonus; each is mapped through
		/// the category definitions before matching.
		/// </summary>
		private readonly uint[] rewardedCategoryDefinitions = { 5753 };

		private const string I18nStoryRewardTitle = "social_reward_story_title";

		private const string I18nStoryRewardInfo = "social_reward_story_info";

		public UnityQuestMediator(Model.Behaviour.QuestBookBehaviourBase questBookBehaviour)
		{
			this.questBookBehaviour = questBookBehaviour;
		}

		public override void RegisterNotificationInterests()
		{
			// Only these four notification IDs reach HandleNotification.
			this.GetView().RegisterMediator(
				this,
				new[] {
					QuestViewStateChangedNotification.ID,
					UnityOpenQuestBookNotification.ID,
					UnityOpenQuestItemNotification.ID,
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
			// The behaviour is given this mediator before the executer is built over its root, and
			// both happen before the base registration runs.
			questBookBehaviour.Mediator = this;

			treeExecuter = new QueuedTreeExecuter(
				new TreeExecuter(
					questBookBehaviour.Root),
					ExecuteQuestCommand);

			base.OnRegister();
		}

		public override void OnRemove()
		{
			Clear();
		}

		/// <summary>
		/// Used as the executer's callback, and it runs the next queued item only when the queue is
		/// not empty.
		/// </summary>
		private void ExecuteQuestCommand(QueuedTreeExecuter executer)
		{
			if (!executer.IsQueueEmpty)
				executer.Exec();
		}

		private void OnViewEvent(object sender, ViewEventArguments args)
		{
			treeExecuter.ExecTree(args);
		}

		internal void OpenBook(string asset)
		{
			// Only the first call creates the book view. Later calls while a book exists do
			// nothing and ignore their asset.
			if (null == viewBookComponent)
			{
				viewBookComponent = new UnityQuestBookViewComponent(
					Facade,
					asset);

				viewBookComponent.OnEvent += OnViewEvent;
			}
		}

		/// <summary>
		/// Every call adds a new item view with no check for duplicates. After the first one,
		/// CanProceed returns true.
		/// </summary>
		internal void OpenItem(QuestItem questItem, string asset)
		{
			var viewComponent = new UnityQuestItemViewComponent(
				this,
				questItem,
				asset);

			viewComponent.OnEvent += OnViewEvent;

			itemViewComponents.Add(viewComponent);
		}

		internal void OpenReward(QuestItem questItem, string asset)
		{
			// Behaves like OpenBook: a second reward request while one is open is ignored. The
			// quest item is put under the Item key before InitializeResources.
			if (null == rewardViewComponent)
			{
				rewardViewComponent = new UnityUISimpleViewComponent(
					Facade,
					Model.UnityAssetKeys.TemplatePrefix + asset,
					new UnityUISimpleViewComponent.Settings
					{
						Callback = OnViewEvent
					});

				rewardViewComponent.SetCustomData(
					new ViewCustomDataSet
					{
						{
							Model.UnityViewKeys.Item,
							questItem
						}
					});

				rewardViewComponent.InitializeResources();
			}
		}

		internal void ShareQuestItem(QuestItem questItem)
		{
			// The localized quest title fills Placeholder0 and is used for both the message and
			// the link name. The caption is read from world parameters, and `as string` gives null
			// when the value is not a string.
			var placeholders = new I18nPlaceholders
			{
				{
					Model.UnityI18nKeys.Placeholder0,
					ViewProxy.I18n.Get(
						questItem.Definition.Title)
				}
			};

			var message = ViewProxy.I18n.GetFormatted(
				Model.UnityI18nKeys.SocialHaveAchievementMsg,
				placeholders);

			var linkName = ViewProxy.I18n.GetFormatted(
				Model.UnityI18nKeys.SocialLinkAchievementName,
				placeholders);

			var caption = ViewProxy.I18n.WorldParameters[
				Model.UnityI18nKeys.SocialGroupmateCaption] as string;

			this.GetController().SendNotification(
				new SocialPublishMessageNotification
				{
					Parent = this,

					Network = SocialNetwork.Facebook,

					PublishEntity = new SocialPublishEntity
					{
						Message = message,

						LinkName = linkName,

						Caption = caption
					},
					Callback = result =>
					{
						if (SocialResult.Success == result)
						{
							// A reward qualifies only if its gain is a ResourceDefinition whose
							// categories include the category looked up for one of the ids in
							// rewardedCategoryDefinitions. With the single id 5753, a reward
							// passes when its resource lists that one category. Non-resource gains
							// are skipped.
							var rewardDefinitions = new List<RewardDefinition>(
								from reward
								in questItem.Definition.SuccessRewards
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

									ParentItem = questItem
								});
						}
					}
				});
		}

		internal void ResetReward()
		{
		}

		internal void ResetBook()
		{
		}

		/// <summary>
		/// True once at least one item view is open.
		/// </summary>
		internal bool CanProceed()
		{
			return 0 < itemViewComponents.Count;
		}

		/// <summary>
		/// True only while no reward view is open.
		/// </summary>
		internal bool CanClose()
		{
			return null == rewardViewComponent;
		}

		internal void Clear()
		{
			ClearBook();

			ClearReward();

			// Walks backwards, unsubscribing and disposing each item view. The list is then
			// emptied in one step.
			for (
				int i = itemViewComponents.Count - 1;
				-1 < i;
				--i)
			{
				itemViewComponents[i].OnEvent -= OnViewEvent;

				itemViewComponents[i].Dispose();
			}

			itemViewComponents.Clear();
		}

		internal void ClearBook()
		{
			if (null != viewBookComponent)
			{
				viewBookComponent.OnEvent -= OnViewEvent;

				viewBookComponent.Dispose();

				viewBookComponent = null;
			}
		}

		/// <summary>
		/// Besides the reward view, this also drops any item view whose asset contains the story
		/// key, and the other item views stay.
		/// </summary>
		internal void ClearReward()
		{
			if (null != rewardViewComponent)
			{
				rewardViewComponent.OnEvent -= OnViewEvent;

				rewardViewComponent.Dispose();

				rewardViewComponent = null;
			}

			// Iterates over ToList() so removing story pages inside the loop does not change the
			// sequence being enumerated.
			foreach (var itemViewComponent in
				itemViewComponents.ToList())
			{
				if (itemViewComponent.Asset.Contains(
					Model.UnityAssetKeys.Story))
				{
					itemViewComponent.OnEvent -= OnViewEvent;

					itemViewComponent.Dispose();

					itemViewComponents.Remove(itemViewComponent);
				}
			}
		}
	}
}
