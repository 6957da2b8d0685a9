/*
 * Sets up a demand item by passing it, with its absence and running durations, to the module's
 * SetupItem; the command keeps no state beyond the module reference given to its constructor.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandSetupItemCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			DemandSetupItemNotification nPars = notification as DemandSetupItemNotification;

			if (nPars != null)
			{
				try
				{
					module.SetupItem(nPars.DemandItem, nPars.DemandAbsenceDuration, nPars.DemandRunningDuration);
				}
				catch (Exception ex)
				{
					// Callers see a single exception type, while the inner exception keeps the
					// original failure.
					throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandSetupItem + ex.Message, ex);
				}
			}
		}
		
		#region Constructor/Destructor
		public DemandSetupItemCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
