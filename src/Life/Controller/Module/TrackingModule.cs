/*
 * Reports a purchase to each registered purchase tracker. For purchases that are not real, it also
 * queues an analytics request through the controller when the remote enqueue command is
 * registered. The constructor drops null trackers and registers TrackingPurchaseCommand, which
 * calls Push; Dispose removes that command. Push throws only for null verify data, and any
 * exception raised after that check is caught inside Push and ends it silently.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using Life.Controller.Commands;
using Life.Model;
using Life.Model.Remote;

namespace Life.Controller.Module
{
	public sealed class TrackingModule : IModule, IDisposable
	{
		private readonly IMvcHandler mvc;

		private readonly ICollection<ITrackingPurchaseImplementor> purchaseTrackers;

		public TrackingModule(IMvcHandler mvcHandler, params ITrackingPurchaseImplementor[] purchaseTrackers)
		{
			mvc = mvcHandler;
			// Null entries in the params array are removed here, so the loop in Push needs no null
			// checks.
			this.purchaseTrackers = purchaseTrackers.Where(tracker => tracker != null).ToList();
			mvcHandler.GetController().RegisterCommand(TrackingPurchaseNotification.ID, new TrackingPurchaseCommand(this));
		}

		public void Dispose()
		{
			mvc.GetController().RemoveCommand(TrackingPurchaseNotification.ID);
		}

		internal void Push(PaymentVerifyData verifyData, long level)
		{
			if (verifyData == null) {
				throw new ArgumentNullException("verifyData");
			}
			try {
				string text = string.Empty;
				// The contact id is read only when a RemoteProxy is registered.
				if (mvc.ModelHandler.Exists<RemoteProxy>()) {
					text = mvc.ModelHandler.GetProxy<RemoteProxy>().c();
				}
                
				foreach (ITrackingPurchaseImplementor trackingPurchaseImplementor in this.purchaseTrackers) {
					// Real purchases are tracked only by trackers whose PurchasesTrackingEnabled is true.
					if (verifyData.IsReal() && !trackingPurchaseImplementor.PurchasesTrackingEnabled) {
						continue;
					}
					if (text != null) {
						trackingPurchaseImplementor.TrackContactId(text);
					}
					trackingPurchaseImplementor.TrackLevel(level);
					// The real currency is preferred. The balance event uses RealCurrency and
					// RealPrice when the tracker handles that currency, else Currency and Price,
					// and is skipped when the tracker handles neither.
					if (trackingPurchaseImplementor.HasEventTracking(verifyData.RealCurrency)) {
						trackingPurchaseImplementor.TrackBalanceChangedEvent(verifyData.ProductID, verifyData.RealCurrency, verifyData.RealPrice, verifyData.Receipt, verifyData.DeveloperPayload);
					} else if (trackingPurchaseImplementor.HasEventTracking(verifyData.Currency)) {
						trackingPurchaseImplementor.TrackBalanceChangedEvent(verifyData.ProductID, verifyData.Currency, verifyData.Price, verifyData.Receipt, verifyData.DeveloperPayload);
					}
				}

				// Only purchases whose IsReal() is false reach the remote analytics request.
				if (mvc.GetController().IsRegistered(RemoteEnqueueRequestNotification.ID) && !verifyData.IsReal()) {
					Common.Mvc.IController controller = mvc.GetController();
                    RemoteEnqueueRequestNotification notification = new RemoteEnqueueRequestNotification();

                    AnalyticsPurchaseData analyticsPurchaseData = new AnalyticsPurchaseData();
					analyticsPurchaseData.Package = verifyData.ProductID;
					analyticsPurchaseData.OrderId = verifyData.TransactionID;
					// Prices are divided by 1,000,000, so a Price of 4990000 gives a Revenue of
					// 4.99.
					analyticsPurchaseData.Revenue = verifyData.Price / 1000000f;
					analyticsPurchaseData.Currency = verifyData.Currency;
					analyticsPurchaseData.RealRevenue = verifyData.RealPrice / 1000000f;
					analyticsPurchaseData.RealCurrency = verifyData.RealCurrency;
					analyticsPurchaseData.Level = level;

                    notification.RequestData = analyticsPurchaseData;
					controller.SendNotification(notification);
				}
			} catch {
			}
		}
	}
}
