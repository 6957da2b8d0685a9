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
		internal TileObjectItem a()
		{
			return this.tileObjectItem;
		}

		internal void A(TileObjectItem value)
		{
			this.tileObjectItem = value;
		}

		/// <summary>
		/// 得到烏満対象。
		/// </summary>
		internal T GetItem<T>() where T : TileObjectItem
		{
			return this.harvestBuildingItem as T;
		}

		internal void A(HarvestBuildingItem value)
		{
			this.harvestBuildingItem = value;
		}

		/// <summary>
		/// 得到昀逹行事嶄。
		/// </summary>
		internal IBehaviourTreeEvent b()
		{
			return this.activeBehaviourTreeEvent;
		}

		internal void A(IBehaviourTreeEvent value)
		{
			this.activeBehaviourTreeEvent = value;
		}

		/// <summary>
		/// The current time in ticks of the item manager that holds the tile object.
		/// </summary>
		internal long GetUnixTimeStamp()
		{
			return ((Life.Model.Data.EntityItemBase)this.tileObjectItem).Manager.a();
		}

		/// <summary>
		/// 得到該Tileの種別標識。
		/// </summary>
		public long ClassId
		{
			// Throws if the tile object has not been set, so call
			// A(TileObjectItem) before reading ClassId.
			get { return this.tileObjectItem.Id; }
		}

		public long Id
		{
			get { return this.ClassId; }
		}

		/// <summary>
		/// 診断該Tileの種別否為参数T命令。
		/// </summary>
		/// <returns>該Tileの種別和。</returns>
		internal bool C<T>() where T : IBehaviourTreeEvent
		{
			// Returns false when no event is active, rather than throwing.
			return null != this.activeBehaviourTreeEvent && this.activeBehaviourTreeEvent.IsTypeOf<T>();
		}

		/// <summary>
		/// 得到当前的命令。範型得。
		/// </summary>
		/// <returns>当前的命令。</returns>
		internal T GetEvent<T>() where T : class, IBehaviourTreeEvent
		{
			// Returns null both when no event is active and when the active event is not of type
			// T, so callers cannot tell these two cases apart.
			return this.activeBehaviourTreeEvent as T;
		}
	}
}
