/*
 * Routes in-game icon notifications to the matching actions: setting, removing, removing every
 * icon of an item, one-shot effects for a position or an item, a fixed reward effect, and
 * refreshing an icon's parent display object.
 */
#region Imports
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Common.Tree;
#endregion



namespace CastleLife.Model.Behaviour
{
	public class DefaultIngameIconsBehaviour : IngameIconsBehaviourBase
	{
		#region Public constructors

		public DefaultIngameIconsBehaviour()
		{
		}

        #endregion

		#region Public methods

		public override Composite<object> BehaviourTree()
		{
			// Each branch waits for its own notification type, and the selector stops at the first
			// one that matches, so one notification runs one action.
			return new PrioritySelector(
				new IsIngameIconsSetNotificationDecorator(
					new SetItemIcon(this)),

				new IsIngameIconsRemoveNotificationDecorator(
					new RemoveItemIcon(this)),

				new IsIngameIconRemoveAllFromItemNotificationDecorator(
					new RemoveAllItemIcons(this)),

				new IsIngameIconsOneShotNotificationDecorator(
					new IngameIconOneShotAction(this)),

				new IsIngameIconsOneShotItemNotificationDecorator(
					new IngameIconOneShotItemAction(this)),

				new IsUserRewardedNotificationDecorator(
					new ShotRewardIconsAction(this, "Icons/QuestGoastIcons/GoastRedone")),

			    new IsDisplayObjectChangedNotificationDecorator(
			        new UpdateParentDisplayObject(this))
			);
		}

		#endregion
	}
}
