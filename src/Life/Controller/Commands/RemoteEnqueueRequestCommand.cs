/*
 * Hands the request data of a RemoteEnqueueRequestNotification to A on the object returned by the
 * remote module's a(). Any failure is wrapped in a RemoteModuleException with the original as
 * inner exception.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemoteEnqueueRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;

		
		#region Constructors

		public RemoteEnqueueRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				RemoteEnqueueRequestNotification exec = note as RemoteEnqueueRequestNotification;
				this.module.a().A(exec.RequestData);
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_EnqueueRequestCommand + ex.Message, ex);
			}
		}

		#endregion

	}
}
