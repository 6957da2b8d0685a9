/*
 * Dispatches three account requests to the remote module by notification ID. Connect passes
 * network, token and action; a code request returns the code and its action through the optional
 * callback; a switch passes the account and contact IDs. Unmatched IDs do nothing, and any failure
 * becomes a RemoteModuleException.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
	internal sealed class RemoteAccountRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;


		#region Constructors

		public RemoteAccountRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				// Each branch checks the ID first, so the as cast below matches the type that was
				// checked.
				if(note.GetID() == CustomNotificationBase<RemoteAccountConnectRequestNotification>.ID)
				{
					RemoteAccountConnectRequestNotification exec = note as RemoteAccountConnectRequestNotification;
					module.Connect(exec.Network, exec.Token, exec.Action);
				}
				else if(note.GetID() == CustomNotificationBase<RemoteAccountCodeRequestNotification>.ID)
				{
					RemoteAccountCodeRequestNotification exec = note as RemoteAccountCodeRequestNotification;
					
					// Request code
					string action;
					Life.Model.RemoteResult code = module.RequestAccountCode(out action);
					
					// Then notify
					if(null != exec.Callback)
					{
						// The callback gets the code result and the action filled in by
						// RequestAccountCode.
						exec.Callback(code, action);
					}
				}
				else if(note.GetID() == CustomNotificationBase<RemoteAccountSwitchRequestNotification>.ID)
				{
					RemoteAccountSwitchRequestNotification exec = note as RemoteAccountSwitchRequestNotification;
					module.SwitchAccount(exec.AccountId, exec.ContactId, null);
				}
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_RequestCommand + ex.Message, ex);
			}
		}

		#endregion
	}
}
