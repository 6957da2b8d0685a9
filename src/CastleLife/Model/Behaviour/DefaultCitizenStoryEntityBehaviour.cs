/*
 * Drives one citizen story entity through its life: on initialization it creates one character and
 * a state icon, on selecting its icon it opens quest content that matches its view state, and on
 * view-state changes of its own quest it swaps the icon or tears itself down. A reward
 * notification for its parent story plays a reward icon. Each branch is guarded by a notification
 * decorator, so only the branch matching the current event runs.
 */
#region Imports
using Life.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Common.Tree;
#endregion



namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultCitizenStoryEntityBehaviour : CitizenStoryEntityBehaviourBase
	{
		#region Public constructors

		public DefaultCitizenStoryEntityBehaviour()
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Icon choice on initialization tries Yield, then Running, and otherwise falls back to the
		/// eye icon, so Unaccepted and any other state get the eye. On selection, Unaccepted opens
		/// the offer content and Yield prefers the outro content when the quest item has one. Every
		/// other state opens the plain quest content.
		/// </summary>
		public override Composite<object> BehaviourTree()
		{
			// The state-change branch has no fallback, so a change to any state other than Yield,
			// Running or Completed leaves the icon as it is. Each icon swap removes the old icon
			// before adding the new one. Completed plays the one-shot effect first, then removes
			// the icon and the character, and removes the entity itself last.
			return new PrioritySelector(

				#region Icon management

				new IsInitializeEvent(
					new Sequence(

						// 1. Create a character for each citizen story entity (1-1 relationship)
						new AddCharacterAction(this, string.Empty),

						// 2. Add story state icon
						new PrioritySelector(

							// 2.1. Icon for Yield state
							new IsQuestViewStateDecorator(this, QuestViewState.Yield,
								new AddIconAction(this, "Icons/QuestIcon/exclamation_mark-0-0-0-0")
							),

							// 2.2. Icon for Running state
							new IsQuestViewStateDecorator(this, QuestViewState.Running,
								new AddIconAction(this, "Icons/QuestIcon/question_mark-0-0-0-0")
							),

							// 2.3. Default icon
							new AddIconAction(this, "Icons/QuestIcon/eye-0-0-0-0")
						)
					)
				),

				#endregion

				#region Entity interaction

				new IsIconSelectedNotificationDecorator(
					new IsSelectedIconParentDecorator(this,
						new PrioritySelector(

							// 1. Open story with offer state
							new IsQuestViewStateDecorator(this, QuestViewState.Unaccepted,
								new OpenQuestItemAction(this, "QuestContent/QuestOfferContent")
							),


							// 2. Open story with yield state
							new IsQuestViewStateDecorator(this, QuestViewState.Yield,
								new PrioritySelector(

									// 2.1. Open story with outro state
									new HasQuestItemOutroDecorator(this,
										new OpenQuestItemAction(this, "QuestContent/QuestYieldOutroContent")
									),

									// 2.2. Open story with yield state
									new OpenQuestItemAction(this, "QuestContent/QuestYieldContent")
								)
							),

							// 3. Show default story state
							new OpenQuestItemAction(this, "QuestContent")
						)
					)
				),

				#endregion

				#region Entity management

				new IsQuestViewStateChangedNotificationDecorator(
					new IsChangedQuestParentDecorator(this,
						new PrioritySelector(

							// 1. Story state -> Yield
							new IsChangedQuestViewStateDecorator(QuestViewState.Yield,
								new Sequence(
									new RemoveIconAction(this),
									new AddIconAction(this, "Icons/QuestIcon/exclamation_mark-0-0-0-0")
								)
							),

							// 2. Story state -> Running
							new IsChangedQuestViewStateDecorator(QuestViewState.Running,
								new Sequence(
									new RemoveIconAction(this),
									new AddIconAction(this, "Icons/QuestIcon/question_mark-0-0-0-0")
								)
							),

							// 3. Story state -> Completed
							new IsChangedQuestViewStateDecorator(QuestViewState.Completed,
								new Sequence(
									new OneShotIconAction(this, "Icons/QuestIcon/poof-0-0-350-0"),
									new RemoveIconAction(this),
									new RemoveCharacterAction(this),
									new RemoveCitizenStoryEntityAction(this)
								)
							)
						)
					)
				),

				#endregion

				new IsUserRewardedNotificationDecorator(
					new IsUserRewardedParentStoryDecorator(this,
						new OneShotRewardIconAction(this, "Icons/QuestGoastIcons/GoastRedone")
					)
				)
			);
		}

		#endregion
	}
}
