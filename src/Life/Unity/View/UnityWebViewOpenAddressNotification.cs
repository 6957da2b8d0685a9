/*
 * Notification carrying an address, a cache flag, a sender and an action for the close event.
 */
using System;
using Common.Mvc;

namespace Life.Unity.View
{
	public class UnityWebViewOpenAddressNotification : CustomViewNotification<UnityWebViewOpenAddressNotification>
	{
		public string Url;
		public bool Cache;
		public object Sender;
		public Action ClosedEvent;
	}
}
