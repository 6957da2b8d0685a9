/*
 * Carries no fields, so only its type distinguishes this notification.
 */
using Common.Mvc;

namespace Life.Unity.View
{
	public sealed class UnityFocusLostOrShuttingDownNotification : CustomViewNotification<UnityFocusLostOrShuttingDownNotification>
	{
	}
}
