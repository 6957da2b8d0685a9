/*
 * Carries a purchase's verify data and the level passed on to TrackingModule.Push.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class TrackingPurchaseNotification : CustomControllerNotification<TrackingPurchaseNotification>
	{
		public PaymentVerifyData VerifyData;

		public long Level;
	}
}
