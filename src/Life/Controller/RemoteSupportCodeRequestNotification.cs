/*
 * Carries the support code for RemoteSupportRequestCommand.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class RemoteSupportCodeRequestNotification : CustomControllerNotification<RemoteSupportCodeRequestNotification>
	{
		public string Code;
	}
}
