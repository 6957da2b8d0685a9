/*
 * Builds the playfield's behaviour tree: a playfield-active change runs cleanup, and a
 * zone-selected event highlights neighbouring zones, with a fresh tree made on every read.
 */
using Common.Tree;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{
	public sealed class DefaultPlayfieldBehaviour : PlayfieldBehaviourBase
	{
		public override Composite<object> Root
		{
			get
			{
				return new PrioritySelector(new Composite<object>[]
				{
					new IsPlayfieldActiveChangedNotificationDecorator(new CleanUpAction(this)),
					new IsPlayfieldZoneSelectedEventDecorator(new HighlightNeighbourZonesAction(this))
				});
			}
		}
	}
}
