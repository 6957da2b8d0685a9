/*
 * Schedules the creation of citizen tasks with a repeating timer. Initialization refreshes the
 * citizen limit and arms the first timer, and each expiry creates one task and arms the timer
 * again. Updates to resource items refresh the citizen limit only. The campaign check and its id
 * list appear twice, once for the first arming and once for re-arming, so a change to one copy
 * needs the same change in the other.
 */
#region Imports
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Common.Tree;
#endregion



namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultCitizenTaskBehaviour : CitizenTaskBehaviourBase
	{
		#region Public constructors

		public DefaultCitizenTaskBehaviour()
		{
		}

		#endregion

		#region Public methods

		public override Composite<object> BehaviourTree()
		{
			// When the decorator matches one of the listed ids, the timer is set with bounds 10
			// and 20, half of the default 20 and 40. Otherwise the selector falls through to the
			// default pair. Task creation runs before re-arming inside a Sequence, so the timer is
			// re-armed only if CreateTaskAction succeeds.
			return new PrioritySelector(

				// Task creation initialization
				new IsInitializeEvent(
					new Sequence(

						// Update max allow citizens and timers
						new UpdateMaxCitizensAction(this),

						// Initialize first task creation
						new PrioritySelector(

							// Campaigns
							new IsAnyCampaignRunningDecorator(
								Mediator.Facade.c(),
								Mediator.Facade.D(),
								new uint[]
								{
									8110,
									8096,
									8429,
									8649,
									8661,
									8800,
									8801,

									9779
								},
								new SetCreateTaskTimerAction(this, 10f, 20f) // during event
							),

							// Default behaviour
							new SetCreateTaskTimerAction(this, 20f, 40f) 

						)
					)
				),

				// Timer expired event
				new IsCreateTaskTimerExpiredEventDecorator(
					new Sequence(

						// Create task
						new CreateTaskAction(this),

						// Restart task creation
						new PrioritySelector(

							// Campaigns
							new IsAnyCampaignRunningDecorator(
								Mediator.Facade.c(),
								Mediator.Facade.D(),
								new uint[]
								{
									8110,
									8096,
									8429,
									8649,
									8661,
									8800,
									8801,

									9779
								},
								new SetCreateTaskTimerAction(this, 10f, 20f) // during event
							),

							// Default behaviour
							new SetCreateTaskTimerAction(this, 20f, 40f) 
						)
					)
				),

				// Update max allow citizens
				new IsUserUpdateItemValueNotificationDecorator(
					new IsUpdateItemValueResourceItemDecorator(
						new UpdateMaxCitizensAction(this)
					)
				)
			);
		}

		#endregion
	}
}
