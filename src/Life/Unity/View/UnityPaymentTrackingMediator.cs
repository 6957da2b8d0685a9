/*
 * Listens for purchase results and sends a tracking notification to the controller when a payment
 * succeeded and passed verification. The notification carries the verify data and a value read
 * from the player proxy.
 */
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityPaymentTrackingMediator : UnityMediator<UnityPaymentTrackingMediator>
	{
		public UnityPaymentTrackingMediator() { }

		public override void OnRegister()
		{
			GetView().RegisterMediator(this, new[] { PaymentPurchasedNotification.ID });
		}

		public override void HandleNotification(IViewNotification note)
		{
			if (note.GetID() == PaymentPurchasedNotification.ID)
			{
				var notification = note as PaymentPurchasedNotification;

				// Both conditions must hold, so a failed or unverified purchase sends no tracking
				// notification.
				if (notification.Result == PaymentResult.Success && notification.VerifyResult.Verified)
				{
					var invoker = GetController();
					var n = new TrackingPurchaseNotification();

					n.Level = GetProxy<PlayerProxy>().d();
					n.VerifyData = notification.VerifyResult;

					invoker.SendNotification(n);
				}
			}
		}
	}
}
