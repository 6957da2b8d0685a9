/*
 * Builds the quest book's behaviour tree, mapping open, state-change and social-publish
 * notifications and the Close, Back, Open, Apply, Continue, Buy and TakeMeThere view events to
 * quest-book actions that all receive this behaviour. The getter makes a new tree on every read.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultQuestBookBehaviour : QuestBookBehaviourBase
	{
		/// <summary>
		/// A story quest whose view state changes to Yield is first marked as the selected item and
		/// only then handed to AutoOpenQuestRewardViewAction with the Story asset key. A social
		/// publish for a reward parent runs RewardPublishedAction on a true result and otherwise
		/// falls to RewardPublishFailedAction.
		/// </summary>
		public override Composite<object> Root
		{
			// Back closes only the quest book while no quest item is open, and closes everything
			// otherwise. Apply on a quest item in Yield claims the story reward and then closes
			// the reward view; any other quest item is selected and started instead. TakeMeThere
			// closes all views and disables the tile-object tool before the task action runs.
			get
			{
				// Top-level branches: open requests, a story quest waiting for its reward, a social
				// publish result, or a view event. The first branch that matches handles the argument.
				return new PrioritySelector(new Composite<object>[]
				{
					new IsOpenQuestBookNotificationDecorator(new OpenQuestBookAction(this)),
					new IsOpenQuestItemNotificationDecorator(new OpenNotifcationQuestItemViewAction(this)),
					new IsQuestViewStateChangedNotificationDecorator(
						new IsChangedQuestViewStateDecorator(QuestViewState.Yield,
							new IsChangedQuestFamilyDecorator(new[] { Family.QuestStory },
								new Sequence(new Composite<object>[]
								{
									new SetChangedSelectedQuestItemAction(this),
									new AutoOpenQuestRewardViewAction(this, UnityAssetKeys.Story)
								})))),
					new IsSocialPublishedNotificationDecorator(new IsRewardPublishedParentDecorator(this,
						new PrioritySelector(new Composite<object>[]
						{
							new IsSocialPublishedNotificationResultDecorator(true, new RewardPublishedAction(this)),
							new RewardPublishFailedAction(this)
						}))),
					new IsUnityEventArguments(new PrioritySelector(new Composite<object>[]
					{
						new IsUnityEventArgumentAction(ViewEventAction.Close, new CloseAllAction(this)),
						new IsUnityEventArgumentAction(ViewEventAction.Back, new PrioritySelector(new Composite<object>[]
						{
							new IsQuestItemOpenDecorator(false, this, new CloseQuestBookAction(this)),
							new CloseAllAction(this)
						})),
						new IsUnityEventArgumentAction(ViewEventAction.Open, new IsEventObjectParameterTypeQuestItemDecorator(
							new Sequence(new Composite<object>[]
							{
								new SetSelectedQuestItemAction(this),
								new OpenQuestItemViewAction(this, UnityViewKeys.Item)
							}))),
						new IsUnityEventArgumentAction(ViewEventAction.Apply, new PrioritySelector(new Composite<object>[]
						{
							new IsEventObjectParameterTypeQuestItemDecorator(
								new IsEventQuestItemViewStateDecorator(QuestViewState.Yield, new Sequence(new Composite<object>[]
								{
									new ApplyStoryRewardAction(this),
									new CloseRewardAction(this)
								}))),
							new IsEventObjectParameterTypeQuestItemDecorator(new Sequence(new Composite<object>[]
							{
								new SetSelectedQuestItemAction(this),
								new StartSelectedQuestItemAction(this)
							}))
						})),
						new IsUnityEventArgumentAction(ViewEventAction.Continue, new IsEventObjectParameterTypeQuestItemDecorator(
							new HasEventQuestItemOutroDecorator(new OpenQuestRewardViewAction(this, UnityAssetKeys.Story)))),
						new IsUnityEventArgumentAction(ViewEventAction.Buy, new IsEventObjectParameterTypeTaskDecorator(
							new TaskOfferExecuteAction(this))),
						new IsUnityEventArgumentAction(ViewEventAction.TakeMeThere, new IsEventObjectParameterTypeTaskDecorator(
							new Sequence(new Composite<object>[]
							{
								new CloseAllAction(this),
								new TileObjectToolDisableAction(this),
								new TakeMeThereTaskAction(this)
							})))
					}))
				});
			}
		}
	}
}
