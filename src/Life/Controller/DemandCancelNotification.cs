namespace Life.Controller
{
	using Common.Mvc;
	using Life.Model;

	/// <summary>
	/// 擦嘔取消斌知。
	/// </summary>
	public sealed class DemandCancelNotification : CustomControllerNotification<DemandCancelNotification>
	{
		/// <summary>
		/// 和持叔鎗鎬象。
		/// </summary>
		public DemandItem DemandItem;
	}
}
