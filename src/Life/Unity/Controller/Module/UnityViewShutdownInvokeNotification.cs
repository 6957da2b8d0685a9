/*
 * Marker notification whose dispatch runs the view module's shutdown command.
 */
using Common.Mvc;

namespace Life.Unity.Controller.Module
{
	public sealed class UnityViewShutdownInvokeNotification : CustomControllerNotification<UnityViewShutdownInvokeNotification>
    {
		public UnityViewShutdownInvokeNotification ()
		{
		}
	}
}
