/*
 * Backend implementor that sends game and user requests as JSON to a REST service at baseUri.
 * Every serialized body is signed with an HMAC-SHA1 keyed by the application secret. The Base64
 * signature is passed to the REST client together with the JSON text and the callback. The
 * application id is added as an x-app-id header on the request factory behind the RestClient.
 * Requests without a content object are posted from the message itself, while UpdateUserInfo sends
 * a separate content object with Put. Dispose releases the hasher, so no request can be signed
 * after it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using Common.Network.Http.Client;
using Common.Network.Rest;
using Common.Serialization;
using Common.Utility;
using Life.Model.Backend;
using Life.Model.Backend.Dorrilio;

namespace Life.Model
{
	public class BackendDorrilio : IBackendImplementor, IDisposable
	{
		private readonly JsonHandler jsonHandler = new JsonHandler(null);

		private readonly Uri baseUri;

		private readonly UTF8Encoding utf8encoding = new UTF8Encoding();

		private readonly HMACSHA1 hasher;

		private readonly RestClient restClient;

		public BackendDorrilio(Uri baseUri, string applicationId, string applicationSecret)
		{
			this.baseUri = baseUri;
			hasher = HashHelper.CreateHmacSHA1Hasher(applicationSecret);
			SocketHttpRequestFactory socketHttpRequestFactory = new SocketHttpRequestFactory(0);
			socketHttpRequestFactory.Headers.Add("x-app-id", applicationId);
			restClient = new RestClient(socketHttpRequestFactory, baseUri);
		}

		public void PutGameInfo(BackendGameMetaObject gameMeta, Action<BackendResponseState, BackendUserMetaObject> callback)
		{
            Life.Model.Backend.Dorrilio.GameMessage gm = new Life.Model.Backend.Dorrilio.GameMessage();
			gm.GameId = gameMeta.GameId;

			SendDirectRequest(gm, OnPutGameInfoCompleted);
		}

		private void OnPutGameInfoCompleted(RestAsyncCompletedEventArgs args)
		{
		}

		public void GetUserInfo(BackendUserMetaObject userMeta, Action<BackendResponseState, BackendUserMetaObject> callback)
		{
            Life.Model.Backend.Dorrilio.UserMessage um = new Life.Model.Backend.Dorrilio.UserMessage(Strings.USERGET);
            um.UserId = userMeta.UserId;

			SendDirectRequest(um, OnGetUserInfoCompleted);
		}

		private void OnGetUserInfoCompleted(RestAsyncCompletedEventArgs args)
		{
		}

		public void UpdateUserInfo(BackendUserMetaObject userMeta, Action<BackendResponseState, BackendUserMetaObject> callback)
		{
            Life.Model.Backend.Dorrilio.UserMessage um = new Life.Model.Backend.Dorrilio.UserMessage(Strings.USERUPDATE);
			um.UserId = userMeta.UserId;

            Life.Model.Backend.Dorrilio.UserContent uc = new Life.Model.Backend.Dorrilio.UserContent(um);
			// Username is sent only when it is not empty. LastLogin is sent only when it has a
			// value, converted by DateTimeHelper.ToUnixTimeS. Absent fields are left out of Data.
			if (!string.IsNullOrEmpty(userMeta.Username)) {
				uc.Data[Strings.USERKEY] = userMeta.Username;
			}
			if (userMeta.LastLogin.HasValue) {
				uc.Data[Strings.LASTLOGIN] = DateTimeHelper.ToUnixTimeS(userMeta.LastLogin.Value);
			}

			// The content, not the message, is serialized and signed; the message supplies only
			// the URI.
			SendDirectRequest(um, uc, OnUpdateUserInfoCompleted);
		}

		private void OnUpdateUserInfoCompleted(RestAsyncCompletedEventArgs args)
		{
		}

		public void SaveFile(BackendUserFileObject fileObject, Action<BackendResponseState, BackendUserFileObject> callback)
		{
		}

		private void SendDirectRequest(Life.Model.Backend.Dorrilio.MessageBase message, Action<RestAsyncCompletedEventArgs> callback = null)
		{
			string text = jsonHandler.Serialize(message);
			// The signature covers exactly the UTF-8 bytes of the text that is sent, so both come
			// from the same serialization.
			byte[] inArray = hasher.ComputeHash(utf8encoding.GetBytes(text));
			restClient.Post<string>(message.ToUri(), new object[] {
				callback,
				text,
				Convert.ToBase64String(inArray)
			});
		}

		private void SendDirectRequest(Life.Model.Backend.Dorrilio.MessageBase message, Life.Model.Backend.Dorrilio.ContentBase content, Action<RestAsyncCompletedEventArgs> callback = null)
		{
			string text = jsonHandler.Serialize(content);
			byte[] inArray = hasher.ComputeHash(utf8encoding.GetBytes(text));
			restClient.Put<string>(message.ToUri(), string.Empty, new object[] {
				callback,
				text,
				Convert.ToBase64String(inArray)
			});
		}

		public void Dispose()
		{
			hasher.Dispose();
			GC.SuppressFinalize(this);
		}
	}
}
