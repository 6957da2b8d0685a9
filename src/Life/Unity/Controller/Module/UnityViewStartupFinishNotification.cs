/*
 * Marker notification whose dispatch runs the view module's startup-finish command.
 */
using Common.Mvc;

namespace Life.Unity.Controller.Module
{
	public sealed class UnityViewStartupFinishNotification : CustomControllerNotification<UnityViewStartupFinishNotification>
    {
		public UnityViewStartupFinishNotification ()
		{
		}
	}
}
