namespace Life.Controller.Behaviour
{
	using Common.Utility;
	using Life.Model;

	/// <summary>
	/// Tile下昀逹行文絡。
	/// </summary>
	public class TileObjectBehaviourContext : IBehaviourContext
	{
		/// <summary>
		/// Tile対象。
		/// </summary>
		private TileObjectItem tileObjectItem;

		/// <summary>
		/// 烏満対象。
		/// </summary>
		private HarvestBuildingItem harvestBuildingItem;

		/// <summary>
		/// 昀逹行事嶄。
		/// </summary>
		private IBehaviourTreeEvent activeBehaviourTreeEvent;

		/// <summary>
		/// 得到Tile対象。
		/// </summary>
		internal TileObjectItem TileObjectItem
		{
			get { return this.tileObjectItem; }
			set { this.tileObjectItem = value; }
		}

		/// <summary>
		/// 得到烏満対象。
		/// </summary>
		internal HarvestBuildingItem HarvestBuildingItem
		{
			get { return this.harvestBuildingItem; }
			set { this.harvestBuildingItem = value; }
		}

		/// <summary>
		/// 得到昀逹行事嶄。
		/// </summary>
		internal IBehaviourTreeEvent ActiveBehaviourTreeEvent
		{
			get { return this.activeBehaviourTreeEvent; }
			set { this.activeBehaviourTreeEvent = value; }
		}

		/// <summary>
		/// 得到該Tileの種別標識。
		/// </summary>
		public long Id
		{
			// Throws if TileObjectItem has not been set, so assign
			// TileObjectItem before reading Id.
			get { return this.TileObjectItem.Id; }
		}

		/// <summary>
		/// 診断該Tileの種別否為参数T命令。
		/// </summary>
		/// <returns>該Tileの種別和。</returns>
		internal bool IsTypeFor<T>() where T : IBehaviourTreeEvent
		{
			// Returns false when no event is active, rather than throwing.
			return null != this.ActiveBehaviourTreeEvent && this.ActiveBehaviourTreeEvent.IsTypeOf<T>();
		}

		/// <summary>
		/// 得到当前的命令。範型得。
		/// </summary>
		/// <returns>当前的命令。</returns>
		internal T GetBehaviourTreeEvent<T>() where T : class, IBehaviourTreeEvent
		{
			// Returns null both when no event is active and when the active event is not of type
			// T, so callers cannot tell these two cases apart.
			return this.ActiveBehaviourTreeEvent as T;
		}
	}
}
