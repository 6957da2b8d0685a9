/*
 * Builds the reward popup's behaviour tree. Its three top-level branches handle finished-task
 * notifications for achievement quests, view button events, and social publish results. For a
 * finished task, the mapping-table check is listed first, then the storyline asset-name check,
 * then the finish-rewards check, so the earlier checks win.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultRewardBehaviour : RewardBehaviourBase
	{
		public override Composite<object> Root
		{
			get
			{
				// Each read of Root builds a new tree. Close and Back both only close the popup.
				// Buy runs a Sequence that closes the popup before it asks the mediator to share.
				return new PrioritySelector(new Composite<object>[]
				{
					new IsQuestTaskFinishedNotificationDecorator(
						new IsFinishedTaskAchievementItemDecorator(
							new PrioritySelector(new Composite<object>[]
							{
								new IsFinishedTaskQuestContainedInMappingTableDecorator(this, new OpenMappedAction(this)),
								new IsFinishedTaskQuestAssetNameDecorator("prop.popup.quest_achievement",
									new OpenAction(this, "prop.popup.storyline_item")),
								new HasQuestTaskFinishedRewardsDecorator(
									new OpenAction(this, "prop.popup.quest_reward_finished"))
							}))),
					new IsUnityEventArguments(new PrioritySelector(new Composite<object>[]
					{
						new IsUnityEventArgumentAction(ViewEventAction.Close, new CloseAction(this)),
						new IsUnityEventArgumentAction(ViewEventAction.Back, new CloseAction(this)),
						new IsUnityEventArgumentAction(ViewEventAction.Buy, new Sequence(new Composite<object>[]
						{
							new CloseAction(this),
							new PublishAction(this)
						}))
					})),
					new IsSocialPublishedNotificationDecorator(new IsRewardPublishedParentDecorator(this,
						new PrioritySelector(new Composite<object>[]
						{
							new IsSocialPublishedNotificationResultDecorator(true, new RewardPublishedAction(this)),
							new RewardPublishFailedAction(this)
						})))
				});
			}
		}
	}
}
