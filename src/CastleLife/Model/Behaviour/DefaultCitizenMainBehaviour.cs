#region Imports
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Common.Tree;
#endregion



namespace CastleLife.Model.Behaviour
{
	/// <summary>
	/// Main citizen tree: the first matching notification wins, so add is handled before remove,
	/// behaviour changes and map updates.
	/// </summary>
	public class DefaultCitizenMainBehaviour : CitizenMainBehaviourBase
	{
		#region Public constructors

		public DefaultCitizenMainBehaviour()
		{
		}

		#endregion

		#region Public methods

		public override Composite<object> BehaviourTree()
		{
			// A PrioritySelector stops at the first child that succeeds, so reordering these
			// branches changes which one handles an event.
			return new PrioritySelector(

				// Initialize and place citizens
				new IsCitizenAddDecorator(
					new AddCitizenAction(this)
				),

				// Remove citizens
				new IsCitizenRemoveDecorator(
					new RemoveCitizenAction(this)
				),

				// Change behaviour of citizen during the server calls
				new IsCitizenChangeBehaviourDecorator(
					new ApplyCitizenBehaviourAction(this)
				),

				// One shot citizen behaviour during the server calls
				new IsCitizenOneShotBehaviourDecorator(
					new OneShotCitizenBehaviourAction(this)
				),

				// Update map data
				new IsUserUpdateItemValueNotificationDecorator(
					new IsPlayfieldModifiedDecorator(
						new UpdateMapDataAction(this)
					)
				)
			);
		}

		#endregion
	}
}
