/*
 * Carries request data that RemoteEnqueueRequestCommand hands to the remote module.
 */
using Common.Mvc;
using Life.Model.Remote;

namespace Life.Controller
{
	public sealed class RemoteEnqueueRequestNotification : CustomControllerNotification<RemoteEnqueueRequestNotification>
	{
		public IRequestData RequestData;
	}
}
