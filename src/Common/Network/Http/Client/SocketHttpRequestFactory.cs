/*
 * Makes SocketHttpRequests that share default headers and a timeout. Each request gets its own
 * copy of Headers, so changes a request makes, such as setting its Content-Length, never reach the
 * factory. Timeout becomes both the send and the receive timeout in milliseconds, with 0 meaning
 * none.
 */
using System;

namespace Common.Network.Http.Client {
    public class SocketHttpRequestFactory : IClientHttpRequestFactory {
        private readonly HttpHeaders headers = new HttpHeaders();
        private SocketHttpRequest latestRequest;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Timeout { get; set; }

        public SocketHttpRequestFactory(int timeout = 0) {
            Timeout = timeout;
        }

        public HttpHeaders Headers {
            get { return headers; }
        }

        public SocketHttpRequest Latest() {
            return latestRequest;
        }

        #region Implementation of IHttpRequestFactory
        public virtual IClientHttpRequest CreateRequest(Uri uri, HttpMethod method) {
            Assertion.AssertNotNull(uri, "URI must not be null");
            Assertion.AssertNotNull(method, "HttpMethod must not be null");

            HttpHeaders httpHeaders = new HttpHeaders();

            foreach(var key in Headers) {
                httpHeaders.Add(key, Headers[key]);
            }

            var request = new SocketHttpRequest(method, uri, httpHeaders);
            request.SendTimeout = Timeout;
            request.ReceiveTimeout = Timeout;
            // Latest() returns null until the first request is created.
            this.latestRequest = request;
            return request;
        }
        #endregion
    }
}
