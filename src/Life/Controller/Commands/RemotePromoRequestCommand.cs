/*
 * Passes the optional promo interval in seconds to the remote module's PromoRequest, rewrapping
 * any failure as a RemoteModuleException.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemotePromoRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;

		
		#region Constructors

		public RemotePromoRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				var exec = note as RemotePromoRequestNotification;
				// IntervalInSeconds is nullable, and a null value is passed on as is.
				module.PromoRequest(exec.IntervalInSeconds);
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_PromoRequestCommand + ex.Message, ex);
			}
		}

		#endregion
	}
}
