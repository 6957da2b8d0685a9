namespace Life.Controller
{
	using Common.Mvc;
	using Life.Model;

	/// <summary>
	/// 擦嘔逆方斌知。
	/// </summary>
	public sealed class DemandExpireNotification : CustomControllerNotification<DemandExpireNotification>
	{
		/// <summary>
		/// 和持叔鎗鎬象。
		/// </summary>
		public DemandItem DemandItem;
	}
}
