namespace Life.Model {
    using Common.Network.Http;
    using Common.Network.Rest;
    using Common.Serialization;
    using Common.Utility;
    using Life.Model.Remote;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// 리모트 서버 통신용 클라이언트.
    /// </summary>
    public sealed class RemoteClient {
        private const bool EnabledTracking = true;
        private const string PutContentHeaderName = "X-Application-Content";

        private readonly RemoteMetaData metaData;
        private readonly Common.Network.Rest.RestClient restClient;
        private readonly Common.Serialization.JsonHandler jsonHandler;

        private long requestCounter;

        private string lastestRequestBody;
        private Common.Network.Rest.RestResponseMessage latestResponse;
        private readonly object trackingSyncRoot = new object();

        /// <summary>
        /// 지정한 설정을 사용하여 <see cref="RemoteClient"/> 개체의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="restClient"><see cref="RestClient"/> 개체.</param>
        /// <param name="metaData"><see cref="RemoteMetaData"/> 설정 개체.</param>
        /// <param name="jsonHandler"><see cref="JsonHandler"/> 개체.</param>
        public RemoteClient(Common.Network.Rest.RestClient restClient, RemoteMetaData metaData, Common.Serialization.JsonHandler jsonHandler) {
            this.restClient = restClient;
            this.metaData = metaData;
            this.jsonHandler = jsonHandler;
        }

        #region Synchronous

        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <returns>응답.</returns>
        public RestResponseMessage Request(string uri, IRequestData requestData) {
            return Request(uri, new IRequestData[] { requestData });
        }

        /// <summary>
        /// 지정한 URI로 일련의 요청 명령들을 보낸다.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령들.</param>
        /// <returns>응답.</returns>
        public RestResponseMessage Request(string uri, IRequestData[] requestData) {
            string requestBody = MakeRequestBody(requestData);

            // The request body is recorded before sending, so it is kept even if the POST throws.
            LatestRequestBody = requestBody;
            RestResponseMessage restResponse = restClient.PostUrl<string>(uri, requestBody);
            LatestResponse = restResponse;

            return restResponse;
        }
        #endregion

        #region Asynchronous
        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다. (비동기)
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <param name="requestCompleted">요청 명령에 대한 응답 수신 시 통보받을 대리자.</param>
        /// <returns><see cref="RestRequestCanceler"/> 개체.</returns>
        public RestRequestCanceler Request(string uri, IRequestData requestData, System.Action<RestAsyncCompletedEventArgs> requestCompleted) {
            return Request(uri, new IRequestData[] { requestData }, requestCompleted);
        }

        /// <summary>
        /// 지정한 URI로 일련의 요청 명령들을 보낸다. (비동기)
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestDatas">요청 명령들.</param>
        /// <param name="requestCompleted">요청 명령에 대한 응답 수신 시 통보받을 대리자.</param>
        /// <returns><see cref="RestRequestCanceler"/> 개체.</returns>
        public RestRequestCanceler Request(string uri, IRequestData[] requestDatas, System.Action<RestAsyncCompletedEventArgs> requestCompleted) {
            string requestBody = MakeRequestBody(requestDatas);

            LatestRequestBody = requestBody;
            // PostProcessRequestData is combined first so LatestResponse is already set when the
            // caller's callback runs; a null requestCompleted leaves only the tracking delegate.
            return restClient.PostUrlAsync<string>(uri, requestBody, new System.Action<RestAsyncCompletedEventArgs>(PostProcessRequestData) + requestCompleted);
        }

        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다. (비동기)
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestCompleted">요청 명령에 대한 응답 수신 시 통보받을 대리자.</param>
        /// <returns><see cref="RestRequestCanceler"/> 개체.</returns>
        public RestRequestCanceler Request(string uri, System.Action<RestAsyncCompletedEventArgs> requestCompleted) {
            // A null Data array goes into the envelope, so the request still carries the account,
            // session and checksum fields.
            string requestBody = MakeRequestBody(null);
            LatestRequestBody = requestBody;
            return restClient.PostUrlAsync<string>(uri, requestBody, new System.Action<RestAsyncCompletedEventArgs>(PostProcessRequestData) + requestCompleted);
        }
        #endregion

        #region Custom Synchronous
        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <param name="content">본문 내용.</param>
        /// <returns>응답.</returns>
        public RestResponseMessage Request(string uri, IRequestData requestData, object content) {
            string requestBody = MakeRequestBody(new IRequestData[] { requestData });

            LatestRequestBody = requestBody;
            HttpHeaders headers = new HttpHeaders();
            {
                headers.Set(PutContentHeaderName, Convert.ToBase64String(Encoding.UTF8.GetBytes(requestBody)));
            }
            RestResponseMessage restResponse = restClient.PutUrl(uri, new HttpEntity(content, headers));
            LatestResponse = restResponse;

            return restResponse;
        }
        #endregion

        #region Custom Asynchronous
        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다. (비동기)
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <param name="content">본문 내용.</param>
        /// <param name="requestCompleted">요청 명령에 대한 응답 수신 시 통보받을 대리자.</param>
        /// <returns><see cref="RestRequestCanceler"/> 개체.</returns>
        public RestRequestCanceler Request(string uri, IRequestData requestData, object content, System.Action<RestAsyncCompletedEventArgs> requestCompleted) {
            string requestBody = MakeRequestBody(new IRequestData[] { requestData });

            LatestRequestBody = requestBody;
            HttpHeaders headers = new HttpHeaders();
            {
                headers.Set(PutContentHeaderName, Convert.ToBase64String(Encoding.UTF8.GetBytes(requestBody)));
            }
            return restClient.PutUrlAsync(uri, new HttpEntity(content, headers), new System.Action<RestAsyncCompletedEventArgs>(PostProcessRequestData) + requestCompleted);
        }
        #endregion

        #region Binary Synchronous
        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다.
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <returns>응답.</returns>
        public RestResponseMessage RequestBinary(string uri, IRequestData requestData) {
            string requestBody = MakeRequestBody(new IRequestData[] { requestData });

            LatestRequestBody = requestBody;
            RestResponseMessage restResponse = restClient.PostUrl<Stream>(uri, requestBody);
            LatestResponse = restResponse;

            return restResponse;
        }
        #endregion

        #region Binary Asynchronous
        /// <summary>
        /// 지정한 URI로 요청 명령을 보낸다. (비동기)
        /// </summary>
        /// <param name="uri">URI.</param>
        /// <param name="requestData">요청 명령.</param>
        /// <param name="requestCompleted">요청 명령에 대한 응답 수신 시 통보받을 대리자.</param>
        /// <returns><see cref="RestRequestCanceler"/> 개체.</returns>
        public RestRequestCanceler RequestBinary(string uri, IRequestData requestData, System.Action<RestAsyncCompletedEventArgs> requestCompleted) {
            string requestBody = MakeRequestBody(new IRequestData[] { requestData });

            LatestRequestBody = requestBody;
            return restClient.PostUrlAsync<Stream>(uri, requestBody, new System.Action<RestAsyncCompletedEventArgs>(PostProcessRequestData) + requestCompleted);
        }
        #endregion

        /// <summary>
        /// Each call takes the next Index, even if the send then fails, so the server may see gaps.
        /// The checksum is taken over the serialized container string, so the "cont" field has to
        /// reach the server exactly as written here.
        /// </summary>
        private string MakeRequestBody(IRequestData[] requestData) {
            RequestDataContainer requestDataContainers = new RequestDataContainer {
                AppHash = metaData.AppHash,
                AccountId = metaData.AccountId,
                UniqueDeviceId = metaData.UniqueDeviceId,
                SessionId = metaData.SessionId,

                Index = (int)System.Threading.Interlocked.Increment(ref requestCounter),
                TimeStamp = Common.Utility.DateTimeHelper.NowInSeconds(),
                Data = requestData
            };

            string container = jsonHandler.Serialize(requestDataContainers);
            RequestAsset asset = new RequestAsset {
                VersionCode = metaData.VersionCode,
                VersionName = metaData.VersionName,

                DataContainer = container,
                CheckSum = Common.Utility.HashHelper.GetSimpleHash(container).ToString(System.Globalization.CultureInfo.InvariantCulture),
            };

            string result = jsonHandler.Serialize(asset);
            return result;
        }

        private void PostProcessRequestData(RestAsyncCompletedEventArgs e) {
            LatestResponse = e.Response;
        }

        /// <summary>
        /// 최근에 보낸 원시 데이터를 가져온다.
        /// </summary>
        public string LatestRequestBody {
            get {
                lock (trackingSyncRoot) {
                    return lastestRequestBody;
                }
            }
            internal set {
                lock (trackingSyncRoot) {
                    lastestRequestBody = value;
                }
            }
        }

        /// <summary>
        /// 최근에 받은 원시 데이터를 가져온다.
        /// </summary>
        public RestResponseMessage LatestResponse {
            get {
                lock (trackingSyncRoot) {
                    return latestResponse;
                }
            }
            internal set {
                lock (trackingSyncRoot) {
                    latestResponse = value;
                }
            }
        }
    }
}
