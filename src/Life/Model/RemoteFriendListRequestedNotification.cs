/*
 * Carries a requested friend collection, passed on unchanged, and the request's result.
 */
using System.Collections.Generic;
using Common.Mvc;
using Life.Model.Remote;

namespace Life.Model
{
	public sealed class RemoteFriendListRequestedNotification : CustomViewNotification<RemoteFriendListRequestedNotification>
	{
		public ICollection<FriendAsset> Friends;

		public RemoteResult Result;
	}
}
