/*
 * Per-tick context for zone trees, carrying the zone, the optional event, and a CurrentTime read
 * from the zone's Manager.
 */
using Life.Model;
using Common.Utility;

namespace Life.Controller.Behaviour
{
	public class PlayfieldZoneBehaviourContext : IBehaviourContext
	{
		public long CurrentTime
		{
			get { return Zone.Manager.a(); }
		}

		#region members

		public long Id { get { return this.Zone.Id; } }

		internal PlayfieldZoneItem Zone { get; set; }

		internal IBehaviourTreeEvent Event { get; set; }

		#endregion
	}
}
