/*
 * Forwards a renew notification's item and its absence and running durations, in that order, to
 * the module's Renew, and turns any exception into a DemandModuleException.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandRenewCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			DemandRenewNotification nPars = notification as DemandRenewNotification;

			// Other notification types are silently ignored because the as-cast above leaves nPars
			// null.
			if (nPars != null)
			{
				try
				{
					module.Renew(nPars.DemandItem, nPars.DemandAbsenceDuration, nPars.DemandRunningDuration);
				}
				catch (Exception ex)
				{
					throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandRenew + ex.Message, ex);
				}
			}
		}
		
		#region Constructor/Destructor
		public DemandRenewCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
