/*
 * Builds the story tree: a view-start notification creates entities for every available story, and
 * a quest view-state change creates one entity, but only for a QuestNpc-family quest that moves
 * into Unaccepted from any other state.
 */
#region Imports
using Life.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Common.Tree;
#endregion



namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultCitizenStoryBehaviour : CitizenStoryBehaviourBase
	{
		#region Public constructors

		public DefaultCitizenStoryBehaviour()
		{
		}

		#endregion

		#region Public methods

		public override Composite<object> BehaviourTree()
		{
			// The priority selector stops at the first branch that succeeds, so one notification
			// starts at most one of the two creation actions.
			return new PrioritySelector(

				// Story initialization event
				new IsViewStartedNotificationDecorator(
					new CreateAllAvailableCitizenStoryEntitiesAction(this)
				),

				// Story updates
				new IsQuestViewStateChangedNotificationDecorator(
					new IsChangedQuestFamilyDecorator(
						new[] { Family.QuestNpc },
						new IsNotChangedQuestPreviousViewStateDecorator(
							QuestViewState.Unaccepted,
							new IsChangedQuestViewStateDecorator(
								QuestViewState.Unaccepted,
								new CreateChangedCitizenStoryEntityAction(this))
						)
					)
				)
			);
		}

		#endregion
	}
}
