/*
 * Mediator that listens for two notifications. When a default custom event carries the login
 * operation constant as its parameter, it asks the controller for a social login on the IxdeRix
 * network. A remote-account-connected notification is recognised and cast, but no further action
 * follows.
 */
using UnityEngine;
using Common.Mvc;
using Life.Unity.Common.Mvc;
using Life.Model;
using Life.Unity.Model;
using Life.Controller;
using Life.Unity.View;

namespace CastleLife.View
{
	public sealed class BackupIxdeRixMediator : UnityMediator<BackupIxdeRixMediator>
	{
		#region constructor
		
		public BackupIxdeRixMediator() : base ()
		{
		}
		
		#endregion
		
		#region protected
		
		public override void RegisterNotificationInterests()
		{ 
			// HandleNotification only receives the IDs registered here.
			this.GetView().RegisterMediator(this, new[]{UnityDefaultCustomEventNotification.ID, RemoteAccountConnectedNotification.ID});
		}
				
		public override void HandleNotification(IViewNotification notification)
		{
			if (UnityDefaultCustomEventNotification.ID == notification.GetID()) 
			{
				var notif = notification as UnityDefaultCustomEventNotification;
				// string.Compare returns 0 only for an equal string under a case-sensitive culture
				// comparison, and a null parameter never matches.
				if (string.Compare (IxdeRixConstants.OPERATION_LOGIN, notif.Parameter) == 0) {
					IxdeRixLogin ();
				}
			} 
			else if (RemoteAccountConnectedNotification.ID == notification.GetID()) 
			{
				var notif = notification as RemoteAccountConnectedNotification;
			}
		}
		
		#endregion

		void IxdeRixLogin()
		{
			this.GetController().SendNotification (new SocialLoginNotification () {
				Network = SocialNetwork.IxdeRix
			});
		}
	}
}
