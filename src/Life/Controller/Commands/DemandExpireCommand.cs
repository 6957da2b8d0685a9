/*
 * Handles an expire notification by passing its demand item to the module's proxy method b, and
 * turns any failure into a DemandModuleException.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandExpireCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			// A notification of another type, or null, leaves nPars null here, and the command
			// then does nothing.
			DemandExpireNotification nPars = notification as DemandExpireNotification;
			
			if (nPars != null)
			{
				try
				{
					module.DemandProxy.b(nPars.DemandItem);
				}
				catch (Exception ex)
				{
					throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandSetupItem + ex.Message, ex);
				}
			}
		}
		
		#region Constructor/Destructor
		public DemandExpireCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
