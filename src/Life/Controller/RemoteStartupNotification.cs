using System;
using Common.Mvc;
using Life.Model.Remote;

namespace Life.Controller
{
	/// <summary>
	/// Is sent whenever we should start up and com with the server.
	/// </summary>
	public sealed class RemoteStartupNotification : CustomControllerNotification<RemoteStartupNotification>
	{
		/// <summary>
		/// Receives true or false from the module's startup.
		/// </summary>
		public Action<bool> Callback;
	}
}
