/*
 * Carries the page size and offset for a friend list request.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class RemoteFriendListRequestNotification : CustomControllerNotification<RemoteFriendListRequestNotification>
	{
		public int Limit;
		public int Offset;
	}
}
