using System;
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	/// <summary>
	/// Is sent by mediator whenever a new connection must be established.
	/// </summary>
	public sealed class RemoteAccountConnectRequestNotification : CustomControllerNotification<RemoteAccountConnectRequestNotification>
	{
		/// <summary>
		/// Network, token and action are handed to the module's Connect without checks.
		/// </summary>
		public string Network;
		public string Token;
		public string Action;
	}

	/// <summary>
	/// Is sent by the mediator whenever a communication code has to be generated.
	/// </summary>
	public sealed class RemoteAccountCodeRequestNotification : CustomControllerNotification<RemoteAccountCodeRequestNotification>
	{
		/// <summary>
		/// Receives the request result and the action string the module returned.
		/// </summary>
		public Action<RemoteResult, string> Callback;
	}

	/// <summary>
	/// Is sent by the mediator whenever a account switch is requested.
	/// </summary>
	public sealed class RemoteAccountSwitchRequestNotification : CustomControllerNotification<RemoteAccountSwitchRequestNotification>
	{
		public string AccountId;
		/// <summary>
		/// The switch command passes these two values with null as the third argument.
		/// </summary>
		public string ContactId;
	}
}
