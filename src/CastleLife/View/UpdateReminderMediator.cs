/*
 * Compares the app's version code with the one a successful session response reports, and if the
 * server's is higher, opens the update prompt with this mediator as owner. The prompt's answer
 * comes back as a default custom event from that owner: Open goes to the market, and any answer
 * from it then shuts the view down.
 */
namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Model;
	using Life.Model.Remote;
	using Life.Unity;
	using Life.Unity.Common.Mvc;
	using Life.Unity.Controller;
	using Life.Unity.Controller.Module;
	using Life.Unity.Model;
	using Life.Unity.View;

	/// <summary>
	/// Mediator for the update reminder.
	/// </summary>
	internal sealed class UpdateReminderMediator : UnityMediator<UpdateReminderMediator>
	{
		private readonly int currentVersionCode;

		public UpdateReminderMediator(int currentVersionCode)
		{
			this.currentVersionCode = currentVersionCode;
		}

		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, CustomNotificationBase<UnityDefaultCustomEventNotification>.ID, CustomNotificationBase<RemoteSessionRequestedNotification>.ID);
		}

		public override void HandleNotification(IViewNotification notification)
		{
			if (notification.GetID() == CustomNotificationBase<RemoteSessionRequestedNotification>.ID)
			{
				var sessionReceivedNotification = notification as RemoteSessionRequestedNotification;

				// A server version of 0 or less is ignored; for example, local 12 with server 13
				// prompts, while server 12 does not.
				if ((int)sessionReceivedNotification.Result == (int)RemoteOperationResultType.Success && 0 < sessionReceivedNotification.Session.CodeVersion && this.currentVersionCode < sessionReceivedNotification.Session.CodeVersion)
				{
					this.GetView().NotifyObservers(new UnityOpenPromptNotification(
							new UnityPromptSimpleViewComponent(this, this.Facade, Lbl.UnityPromptUpdate_Name, null, null, null), this));
				}
			}
			else if (notification.GetID() == CustomNotificationBase<UnityDefaultCustomEventNotification>.ID)
			{
				var eventNotification = notification as UnityDefaultCustomEventNotification;

				// Default custom events from any other owner are ignored, because other mediators
				// listen for the same notification.
				if (this.Equals(eventNotification.Owner))
				{
					if (eventNotification.Event == ViewEventAction.Open)
					{
						this.Facade.E().OpenMarket(string.Empty);
					}

					this.GetController().SendNotification(new UnityViewShutdownInvokeNotification());
				}
			}
		}
	}
}
