/*
 * Forwards a TrackingPurchaseNotification's verify data and level to TrackingModule.Push, wrapping
 * any failure in TrackingModuleException. This includes the null cast from another notification
 * type.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
	internal sealed class TrackingPurchaseCommand : SimpleCommand
	{
		private readonly TrackingModule module;

		public TrackingPurchaseCommand(TrackingModule module)
		{
			this.module = module;
		}

		public override void Execute(IControllerNotification notification)
		{
			try {
				TrackingPurchaseNotification purchaseNotification = notification as TrackingPurchaseNotification;
				// A null VerifyData makes Push throw ArgumentNullException, which is wrapped here.
				module.Push(purchaseNotification.VerifyData, purchaseNotification.Level);
			} catch (Exception ex) {
				throw new TrackingModuleException("TrackingPurchaseCommand: " + ex.Message, ex);
			}
		}
	}
}
