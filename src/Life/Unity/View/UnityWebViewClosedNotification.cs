/*
 * Notification whose only payload is a sender object.
 */
using Common.Mvc;

namespace Life.Unity.View
{
	public class UnityWebViewClosedNotification : CustomViewNotification<UnityWebViewClosedNotification>
	{
		public object Sender;
	}
}
