/*
 * Carries a requested session asset and the request's result.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class RemoteSessionRequestedNotification : CustomViewNotification<RemoteSessionRequestedNotification>
	{
		public SessionAsset Session;

		public RemoteResult Result;
	}
}
