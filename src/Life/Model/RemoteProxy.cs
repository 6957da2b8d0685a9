/*
 * Wraps a RemoteClient. Queued requests go to a RemoteQueueRunner that is created in the
 * constructor, started in OnRegister and stopped in OnRemove. Results of remote calls are
 * broadcast to observers as notifications. Two internal methods upload or download one whole
 * binary blob synchronously, map the response to a RemoteResult, and return Error after logging
 * any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Mvc;
using Common.Network.Rest;
using Life.Model.Remote;

namespace Life.Model
{
	public sealed class RemoteProxy : CustomProxy<RemoteProxy>
	{
		private readonly RemoteClient remoteClient;
		private readonly RemoteQueueRunner remoteQueueRunner;
		/// <summary>
		/// Stored and returned unchanged by A(string) and c(); nothing else reads it.
		/// </summary>
		private string remoteValue;

		public RemoteProxy(RemoteClient client)
		{
			remoteClient = client;
			remoteQueueRunner = new RemoteQueueRunner(this, remoteClient);
		}

		public string c()
		{
			return this.remoteValue;
		}

		public void A(string value)
		{
			this.remoteValue = value;
		}

		public override void OnRegister()
		{
			this.remoteQueueRunner.Start();
		}

		public override void OnRemove()
		{
			if (this.remoteQueueRunner != null)
			{
				this.remoteQueueRunner.Stop();
			}
		}

		public void A(IRequestData requestData)
		{
			// Only queues the request; nothing is sent here.
			this.remoteQueueRunner.Add(requestData);
		}

		public void A(RemoteResult result, string code)
		{
			this.A().NotifyObservers(new RemoteSupportRequestedNotification
			{
				Code = code,
				Result = result
			});
		}

		public void A(RemoteResult result, SessionAsset session)
		{
			this.A().NotifyObservers(new RemoteSessionRequestedNotification
			{
				Session = session,
				Result = result
			});
		}

		public void A(RemoteResult result, ICollection<FriendAsset> friends)
		{
			this.A().NotifyObservers(new RemoteFriendListRequestedNotification
			{
				Friends = friends,
				Result = result
			});
		}

		public void A(RestResponseMessage response, string rawBody)
		{
			remoteClient.LatestResponse = response;
			// Only status 200 counts as OK, so 201 or 204 are reported as Error. The response is
			// stored on the client first, so observers can read it.
			RemoteResult result = ((int)response.StatusCode != 200) ? RemoteResult.Error : RemoteResult.OK;
			this.A().NotifyObservers(new RemoteDataFiredNotification
			{
				RawBody = rawBody,
				Result = result
			});
		}

		public void A(RemoteResult result, AccountConnectAsset accountConnect)
		{
			this.A().NotifyObservers(new RemoteAccountConnectedNotification
			{
				Result = result,
				AccountConnect = accountConnect
			});
		}

		internal RemoteResult A(string name, Stream stream, long value, string metaInfo)
		{
			// Starts as Error; a response that has content but is an error, or any exception,
			// leaves it unchanged.
			RemoteResult result = RemoteResult.Error;
			try
			{
				// The hash is taken from the stream before its bytes are copied, and
				// MemoryStream.ToArray copies the whole buffer regardless of the stream's
				// position.
				BinaryData binaryData = new BinaryData(name)
				{
					Fragmentation = BinaryData.BinaryFragmentation.Full,
					FileHash = Common.Utility.HashHelper.A(stream),
					Value = value,
					MetaInfo = metaInfo
				};
				// A stream that is not a MemoryStream throws InvalidCastException here, which the
				// catch turns into Error.
				byte[] array = ((MemoryStream)stream).ToArray();
				RestResponseMessage restResponseMessage = remoteClient.Request(binaryData.URI, binaryData, array);
				// A response with no content means NoConnection; this is checked before IsError.
				if (!restResponseMessage.HasContent)
				{
					result = RemoteResult.NoConnection;
				}
				else if (!restResponseMessage.IsError)
				{
					result = RemoteResult.OK;
				}
			}
			catch (Exception ex)
			{
				Log.Error(za.bhw.Fu(), ex);
			}
			return result;
		}

		internal RemoteResult A(string name, long value, out Stream stream, out string metaInfo)
		{
			RemoteResult result = RemoteResult.Error;
			// Both outputs stay null unless the result is OK.
			stream = null;
			metaInfo = null;
			try
			{
				BinaryData binaryData = new BinaryData(name)
				{
					Fragmentation = BinaryData.BinaryFragmentation.Full,
					Value = value
				};
				RestResponseMessage restResponseMessage = remoteClient.RequestBinary(binaryData.URI, binaryData);
				if (!restResponseMessage.HasContent)
				{
					result = RemoteResult.NoConnection;
				}
				else if (!restResponseMessage.IsError)
				{
					stream = new MemoryStream(restResponseMessage.ReadAs<byte[]>());
					// The metadata comes from a response header whose name is given by
					// za.bhw.FV().
					metaInfo = restResponseMessage.Headers.Get(za.bhw.FV());
					result = RemoteResult.OK;
				}
			}
			catch (Exception ex)
			{
				Log.Error(za.bhw.Fv(), ex);
			}
			return result;
		}
	}
}
