/*
 * Applies the view state carried by a notification to its demand item through proxy method A,
 * taking both values straight from the notification's fields.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandSetViewStateCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			DemandSetViewStateNotification nPars = notification as DemandSetViewStateNotification;

			if (nPars != null)
			{
				try
				{
					module.DemandProxy.A(nPars.DemandItem, nPars.ViewState);
				}
				catch (Exception ex)
				{
					// A null module would also throw inside the try, so callers receive that
					// failure as a DemandModuleException too.
					throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandSetupItem + ex.Message, ex);
				}
			}
		}
		
		#region Constructor/Destructor
		public DemandSetViewStateCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
