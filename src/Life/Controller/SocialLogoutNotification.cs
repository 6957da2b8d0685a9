/*
 * Carries the network name that SocialLogoutCommand queues a logout job for.
 */
using Common.Mvc;

namespace Life.Controller
{
	public sealed class SocialLogoutNotification : CustomControllerNotification<SocialLogoutNotification>
	{
		public string Network;
	}
}
