/*
 * Carries a support code and the result of that request.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class RemoteSupportRequestedNotification : CustomViewNotification<RemoteSupportRequestedNotification>
	{
		public string Code;

		public RemoteResult Result;
	}
}
