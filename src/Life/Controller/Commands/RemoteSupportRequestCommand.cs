/*
 * Sends the support code carried by a RemoteSupportCodeRequestNotification to the remote module's
 * SupportRequest. Any failure becomes a RemoteModuleException that keeps the original exception as
 * its inner exception.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemoteSupportRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;


		#region Constructors

		public RemoteSupportRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				var supportExec = note as RemoteSupportCodeRequestNotification;
				this.module.SupportRequest(supportExec.Code);
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_SupportRequestCommand + ex.Message, ex);
			}
		}

		#endregion
	}
}
