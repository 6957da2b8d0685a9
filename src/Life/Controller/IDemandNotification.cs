/*
 * Declares the notification payloads that the demand commands read: most commands cast to one of
 * these types and forward its public fields to the demand module or its proxy.
 */
using Common.Mvc;

namespace Life.Controller
{
	#region Notifications
	public sealed class DemandIncreaseExecutedNotification : CustomControllerNotification<DemandIncreaseExecutedNotification>
	{
		#region Instance Fields
		public Life.Model.DemandItem DemandItem;
		#endregion
	}
	
	public sealed class DemandExpireNotification : CustomControllerNotification<DemandExpireNotification>
	{
		#region Instance Fields
		public Life.Model.DemandItem DemandItem;
		#endregion
	}

	public sealed class DemandSetupItemNotification : CustomControllerNotification<DemandSetupItemNotification>
	{
		#region Instance Fields
		public Life.Model.DemandItem DemandItem;
		/// <summary>
		/// The durations are long values passed on unchanged; setup and renew carry the same three
		/// fields, which their commands forward in the order item, absence, running.
		/// </summary>
		public long DemandAbsenceDuration;
		public long DemandRunningDuration;
		#endregion
	}
	
	public sealed class DemandRenewNotification : CustomControllerNotification<DemandRenewNotification>
	{
		#region Instance Fields
		public Life.Model.DemandItem DemandItem;
		public long DemandAbsenceDuration;
		public long DemandRunningDuration;
		#endregion
	}
	
	public sealed class DemandSetViewStateNotification : CustomControllerNotification<DemandSetViewStateNotification>
	{
		#region Instance Fields
		public Life.Model.DemandItem DemandItem;
		public Life.Model.DemandViewState ViewState;
		#endregion
	}
	
	/// <summary>
	/// Carries no data, since the startup command never inspects its notification.
	/// </summary>
	public sealed class DemandStartupNotification : CustomControllerNotification<DemandStartupNotification>
	{
	}

	#endregion
}
