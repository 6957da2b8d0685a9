/*
 * Reports the result of connecting a remote account, along with its connection asset.
 */
using Common.Mvc;
using Life.Model.Remote;

namespace Life.Model
{
	public sealed class RemoteAccountConnectedNotification : CustomViewNotification<RemoteAccountConnectedNotification>
	{
		public RemoteResult Result;

		public AccountConnectAsset AccountConnect;
	}
}
