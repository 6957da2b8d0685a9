/*
 * Handles an increase-executed notification by passing its demand item to proxy method a of the
 * module given at construction, and turns failures into a DemandModuleException.
 */
using System;
using Common.Mvc;

using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class DemandIncreaseExecutedCommand : SimpleCommand
	{
		#region Instance Fields
		private readonly DemandModule module;
		#endregion

		public override void Execute(IControllerNotification notification)
		{
			DemandIncreaseExecutedNotification nPars = notification as DemandIncreaseExecutedNotification;
			
			if (nPars != null)
			{
				try
				{
					module.DemandProxy.a(nPars.DemandItem);
				}
				catch (Exception ex)
				{
					// The original exception is kept as the inner exception, and its message is
					// appended after the localized prefix.
					throw new DemandModuleException(Common.Realization.Core.Locale.ErrorDemandSetupItem + ex.Message, ex);
				}
			}
		}
		
		#region Constructor/Destructor
		public DemandIncreaseExecutedCommand(DemandModule module)
		{
			this.module = module;
		}
		#endregion
	}
}
