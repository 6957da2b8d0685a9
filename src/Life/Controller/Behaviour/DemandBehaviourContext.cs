/*
 * Per-tick context for demand trees, carrying the demand, the optional event, and a CurrentTime
 * read from the demand's Manager.
 */
using Life.Model;
using Common.Utility;

namespace Life.Controller.Behaviour
{
	public class DemandBehaviourContext : IBehaviourContext
	{
		#region members

		public long Id { get { return this.Demand.Id; } }

		internal DemandItem Demand { get; set; }

		internal IBehaviourTreeEvent Event { get; set; }

		public long CurrentTime
		{
			get { return Demand.Manager.a(); }
		}

		#endregion


		/// <summary>
		/// Returns false when Event is null, before any type test.
		/// </summary>
		internal bool IsEvent<T>() where T : IBehaviourTreeEvent
		{
			return null != Event &&
				       ObjectHelper.IsOf<T>( Event );
		}

		internal T GetEvent<T>()
			where T : class, IBehaviourTreeEvent
		{
			return Event as T;
		}


	}
}
