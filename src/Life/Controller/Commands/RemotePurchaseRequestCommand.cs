/*
 * Handles two purchase steps by notification ID. A mandate request gets back an action string,
 * which is returned with the package through the callback. A verification sends purchase data,
 * receipt and signature, and its PaymentVerifyData result goes back through its callback. Other
 * IDs do nothing, and failures become RemoteModuleException.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemotePurchaseRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;


		#region Constructors

		public RemotePurchaseRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		public override void Execute(IControllerNotification note)
		{
			try
			{
				if(note.GetID() == CustomNotificationBase<RemotePurchaseMandateRequestNotification>.ID)
				{
					var exec = note as RemotePurchaseMandateRequestNotification;
					string action = module.PurchaseMandate(exec.Package);

					// Callbacks are optional; without one, the result is dropped.
					if(null != exec.Callback)
					{
						exec.Callback(exec.Package, action);
					}
				}
				else if(note.GetID() == CustomNotificationBase<RemotePurchaseVerifyRequestNotification>.ID)
				{
					var exec = note as RemotePurchaseVerifyRequestNotification;
					PaymentVerifyData result = module.PurchaseVerify(exec.PurchaseData, exec.Receipt, exec.Signature);

					if(null != exec.Callback)
					{
						exec.Callback(result);
					}
				}
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_PurchaseRequestCommand + ex.Message, ex);
			}
		}
	}
}
