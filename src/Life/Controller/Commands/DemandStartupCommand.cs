/*
 * Runs the demand module's Startup each time it is executed and wraps any failure in a
 * DemandModuleException.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandStartupCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			// The notification is never read, so Startup runs for a notification of any type,
			// including null.
			try
			{
				module.Startup();
			}
			catch (Exception ex)
			{
				throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandStartup + ex.Message, ex);
			}
		}
		
		#region Constructor/Destructor
		public DemandStartupCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
