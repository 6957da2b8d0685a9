namespace Life.Controller
{
	using Common.Mvc;
	using Life.Model;

	/// <summary>
	/// 桔諒器已増紗斌知。
	/// </summary>
	public sealed class BehaviourFireEventRegisteredNotification : CustomControllerNotification<BehaviourFireEventRegisteredNotification>
	{
		/// <summary>
		/// 桔諒動身。
		/// </summary>
		public IBehaviourActor BehaviourActor;

		/// <summary>
		/// 桔諒事嶄。
		/// </summary>
		public IBehaviourTreeEvent BehaviourTreeEvent;
	}

	/// <summary>
	/// 桔諒器已盃因斌知。
	/// </summary>
	public sealed class BehaviourFireEventUnregisteredNotification : CustomControllerNotification<BehaviourFireEventUnregisteredNotification>
	{
		/// <summary>
		/// 桔諒動身。
		/// </summary>
		public IBehaviourActor BehaviourActor;

		/// <summary>
		/// 桔諒事嶄。
		/// </summary>
		public IBehaviourTreeEvent BehaviourTreeEvent;

		/// <summary>
		/// 桔諒機埋。
		/// </summary>
		public IBehaviourContainer BehaviourContainer;
	}

	/// <summary>
	/// 桔諒器已増紗斌知。
	/// </summary>
	public sealed class BehaviourRegisterDemandNotification : CustomControllerNotification<BehaviourRegisterDemandNotification>
	{
		/// <summary>
		/// 和持叔鎗鎬象。
		/// </summary>
		public DemandItem DemandItem;

		/// <summary>
		/// 桔諒。
		/// </summary>
		public IBehaviourContainer Behaviour;
	}

	/// <summary>
	/// 桔諒器已盃因斌知。
	/// </summary>
	public sealed class BehaviourUnregisterDemandNotification : CustomControllerNotification<BehaviourUnregisterDemandNotification>
	{
		/// <summary>
		/// 和持叔鎗鎬象。
		/// </summary>
		public DemandItem DemandItem;
	}

	/// <summary>
	/// 桔諒器已増紗斌知。
	/// </summary>
	public sealed class BehaviourRegisterPlayfieldZoneNotification : CustomControllerNotification<BehaviourRegisterPlayfieldZoneNotification>
	{
		/// <summary>
		/// 社象。
		/// </summary>
		public PlayfieldZoneItem PlayfieldZoneItem;

		/// <summary>
		/// 桔諒。
		/// </summary>
		public IBehaviourContainer Behaviour;
	}

	/// <summary>
	/// 桔諒器已盃因斌知。
	/// </summary>
	public sealed class BehaviourUnregisterPlayfieldZoneNotification : CustomControllerNotification<BehaviourUnregisterPlayfieldZoneNotification>
	{
		/// <summary>
		/// 社象。
		/// </summary>
		public PlayfieldZoneItem PlayfieldZoneItem;
	}

	/// <summary>
	/// 桔諒器已増紗斌知。
	/// </summary>
	public sealed class BehaviourRegisterQuestNotification : CustomControllerNotification<BehaviourRegisterQuestNotification>
	{
		/// <summary>
		/// 念巷象。
		/// </summary>
		public QuestItem QuestItem;

		/// <summary>
		/// 桔諒。
		/// </summary>
		public IBehaviourContainer Behaviour;
	}

	/// <summary>
	/// 桔諒器已盃因斌知。
	/// </summary>
	public sealed class BehaviourUnregisterQuestNotification : CustomControllerNotification<BehaviourUnregisterQuestNotification>
	{
		/// <summary>
		/// 念巷象。
		/// </summary>
		public QuestItem QuestItem;
	}

	/// <summary>
	/// 桔諒器已増紗斌知。
	/// </summary>
	public sealed class BehaviourRegisterTileObjectNotification : CustomControllerNotification<BehaviourRegisterTileObjectNotification>
	{
		/// <summary>
		/// 翠掲象。
		/// </summary>
		public TileObjectItem TileObjectItem;

		/// <summary>
		/// 桔諒。
		/// </summary>
		public IBehaviourContainer Behaviour;
	}

	/// <summary>
	/// 桔諒器已盃因斌知。
	/// </summary>
	public sealed class BehaviourUnregisterTileObjectNotification : CustomControllerNotification<BehaviourUnregisterTileObjectNotification>
	{
		/// <summary>
		/// 坚掲象。
		/// </summary>
		public TileObjectItem TileObjectItem;
	}
}
