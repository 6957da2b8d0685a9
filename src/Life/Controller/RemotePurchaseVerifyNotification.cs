/*
 * Holds two purchase notifications, each with an optional callback. One asks for a mandate on a
 * package and gets back the package with an action string. The other sends purchase data, receipt
 * and signature for verification.
 */
using System;
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class RemotePurchaseMandateRequestNotification : CustomControllerNotification<RemotePurchaseMandateRequestNotification>
	{
		public string Package;
		public Action<string, string> Callback;
	}

	public sealed class RemotePurchaseVerifyRequestNotification : CustomControllerNotification<RemotePurchaseVerifyRequestNotification>
	{
		public string PurchaseData;
		public string Receipt;
		public string Signature;
		public Action<PaymentVerifyData> Callback;
	}
}
