/*
 * Carries the session data that RemoteSessionRequestCommand passes to the remote module.
 */
using Common.Mvc;
using Life.Model.Remote;

namespace Life.Controller
{
	public sealed class RemoteSessionRequestNotification : CustomControllerNotification<RemoteSessionRequestNotification>
	{
		public SessionData SessionData;
	}
}
