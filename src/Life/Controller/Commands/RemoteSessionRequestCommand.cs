/*
 * Forwards the session data of a RemoteSessionRequestNotification to the remote module's
 * SessionRequest. Any exception is rewrapped as a RemoteModuleException whose message begins with
 * the session log prefix and which keeps the original as inner exception.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemoteSessionRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;

		
		#region Constructors

		public RemoteSessionRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				RemoteSessionRequestNotification exec = note as RemoteSessionRequestNotification;
				this.module.SessionRequest(exec.SessionData);
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_SessionRequestCommand + ex.Message, ex);
			}
		}

		#endregion

	}
}
