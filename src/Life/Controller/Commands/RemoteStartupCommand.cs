using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Remote;

namespace Life.Controller.Commands
{
	/// <summary>
	/// Handles a startup interaction from the local client to connect to the server and prepare its session.
	/// </summary>
	internal sealed class RemoteStartupCommand : SimpleCommand
	{
		private readonly RemoteModule module;

		
		#region Constructors

		public RemoteStartupCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				RemoteStartupNotification exec = note as RemoteStartupNotification;

				// Try to connect...
				bool result = module.Startup();

				// Response
				if(null != exec.Callback)
				{
					// The callback is skipped when startup throws; the caller then sees only the
					// wrapped exception.
					exec.Callback(result);
				}
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_StartupCommand + ex.Message, ex);
			}
		}

		#endregion

	}
}
