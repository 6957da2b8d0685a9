/*
 * Requests a page of the friend list from the remote module when the note is a
 * RemoteFriendListRequestNotification, passing its limit and offset. Other IDs are ignored, and
 * failures are rewrapped as RemoteModuleException.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class RemoteFriendRequestCommand : SimpleCommand
	{
		private readonly RemoteModule module;


		#region Constructors

		public RemoteFriendRequestCommand(RemoteModule module)
		{
			this.module = module;
		}

		#endregion

		#region Methods

		public override void Execute(IControllerNotification note)
		{
			try
			{
				if(note.GetID() == CustomNotificationBase<RemoteFriendListRequestNotification>.ID)
				{
					var exec = note as RemoteFriendListRequestNotification;
					// Limit and Offset go through unchanged; no range check happens here.
					module.FriendList(exec.Limit, exec.Offset);
				}
			}
			catch(Exception ex)
			{
				throw new RemoteModuleException(Logs.Remote_FriendRequestCommand + ex.Message, ex);
			}
		}

		#endregion
	}
}
