/*
 * Listens for the default custom event, and when its parameter matches the stored event key, asks
 * an Android Java class for a URL, caches it in moreGamesUrl and asks the view to open it in a web
 * view.
 */
namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Unity.Common.Mvc;
	using Life.Unity.View;
	using UnityEngine;

	/// <summary>
	/// The mediator for DP Peldador
	/// </summary>
	internal sealed class PeldadorMediator : UnityMediator<PeldadorMediator>
	{
		private string moreGamesUrl;
		private readonly string openMoreGamesEvent = Lbl.Platform_Peldador_Event_Key;

		/// <summary>
		/// Called when the mediator is registered.
		/// </summary>
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new[] { CustomNotificationBase<UnityDefaultCustomEventNotification>.ID });
		}

		/// <summary>
		/// Called when the mediator handles a notification.
		/// </summary>
		/// <param name="notification">Notification triggered</param>
		public override void HandleNotification(IViewNotification notification)
		{
			if (CustomNotificationBase<UnityDefaultCustomEventNotification>.ID == notification.GetID())
			{
				var defaultEvent = notification as UnityDefaultCustomEventNotification;
				if (string.Equals(this.openMoreGamesEvent, defaultEvent.Parameter))
				{
					// The URL is fetched only while nothing is cached, so a failed or empty fetch
					// is tried again on the next matching event.
					if (string.IsNullOrEmpty(this.moreGamesUrl))
					{
						try
						{
							using (var pluginClass = new AndroidJavaClass(Lbl.Platform_Peldador_Class))
							{
								this.moreGamesUrl = pluginClass.CallStatic<string>(Lbl.Platform_Peldador_StaticMethod);
							}
						}
						catch (System.Exception e)
						{
							// A failed Java call is logged and swallowed, which leaves the field
							// empty so the check below skips opening the web view.
							Log.Error(Lbl.PlatformPeldadorAppUrl_Get_Error, e);
						}
					}

					if (!string.IsNullOrEmpty(this.moreGamesUrl))
					{
						this.GetView().NotifyObservers(new UnityWebViewOpenAddressNotification { Url = this.moreGamesUrl, ClosedEvent = () => { } });
					}
				}
			}
		}
	}
}
