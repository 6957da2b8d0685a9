/*
 * Sends one HTTP request over a raw TcpClient and parses the reply. Execute and ExecuteAsync both
 * resolve the host to an IPv4 address through DnsUtils, connect, and then run ExecuteResponsePipe.
 * That method wraps the stream in SslStream for https, writes the request head and the buffered
 * body, and builds a SocketHttpResponse, which reads the whole reply before the connection closes.
 * An instance runs only once: isExecuted is set after the first attempt, even a failed one, and
 * later calls throw. The client field is shared with CancelAsync, which closes it to abort.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Common.Network;

namespace Common.Network.Http.Client {
    public class SocketHttpRequest : IClientHttpRequest {
        public static byte[] EOL = new byte[] { 0x0D, 0x0A };

        private readonly HttpHeaders headers;
        private readonly string protocol;
        private TcpClient client;
        private Action<Stream> body;
        private bool isExecuted;
        /// <summary>
        /// Written by CancelAsync on any thread and read when the async result is posted, so the
        /// completion args report whether cancel had been requested by that moment.
        /// </summary>
        private volatile bool isCancelled;

        /// <summary>
        /// SendTimeout also bounds the DNS lookup in milliseconds; 0 waits without limit there as
        /// well as on the socket.
        /// </summary>
        public int SendTimeout;
        public int ReceiveTimeout;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HttpMethod Method { get; private set; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Uri Uri { get; private set; }

        public SocketHttpRequest(HttpMethod method, Uri uri, HttpHeaders headers, string protocol = "HTTP/1.1") {
            this.Method = method;
            this.Uri = uri;
            this.protocol = protocol;
            this.headers = headers;
        }

        #region Implementation of IHttpOutputMessage
        public HttpHeaders Headers {
            get { return headers; }
        }

        public Action<Stream> Body {
            set { this.body = value; }
        }
        #endregion

        #region Implementation of IClientHttpRequest
        public IClientHttpResponse Execute() {
            EnsureNotExecuted();

            return ExecuteInternal();
        }

        public void ExecuteAsync(object asyncState, Action<ClientHttpRequestCompletedEventArgs> callback) {
            EnsureNotExecuted();
            ExecuteAsyncInternal(asyncState, callback);
        }

        /// <summary>
        /// The flag is set before closing, so a failure caused by the close is reported with
        /// Cancelled true; exceptions from Close are swallowed, except the three critical kinds,
        /// which are rethrown.
        /// </summary>
        public void CancelAsync() {
            isCancelled = true;

            try {
                if(client != null) client.Close();
            }
            catch(Exception ex) {
                if(ex is OutOfMemoryException ||
                    ex is StackOverflowException ||
                    ex is ThreadAbortException) {
                    throw;
                }
            }
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Storing the client in the field lets CancelAsync close it while Connect or the exchange
        /// is blocked.
        /// </summary>
        protected virtual IClientHttpResponse ExecuteInternal() {
            try {
                var remoteAddress = DnsUtils.GetIPv4Address(Uri.Host, SendTimeout);
                using(var client = this.client = new TcpClient()) {
                    client.SendTimeout = SendTimeout;
                    client.ReceiveTimeout = ReceiveTimeout;

                    client.Connect(remoteAddress, Uri.Port);

                    return ExecuteResponsePipe();
                }
            }
            finally {
                this.isExecuted = true;
            }
        }

        /// <summary>
        /// QueueUserWorkItem passes a single object, so the request, callback and caller state
        /// travel together in AsyncStateInfo.
        /// </summary>
        protected virtual void ExecuteAsyncInternal(object asyncState, Action<ClientHttpRequestCompletedEventArgs> callback) {
            var args = new AsyncStateInfo() { Request = this, ExecuteCompleted = callback, State = asyncState };
            ThreadPool.QueueUserWorkItem(StartAsyncConnect, args);
        }

        private static void StartAsyncConnect(object arg) {
            var asyncArgs = (AsyncStateInfo)arg;
            var request = asyncArgs.Request;
            // The AsyncOperation is created on the pool thread, so the callback is posted to that
            // thread's synchronization context rather than to the one that called ExecuteAsync.
            var asyncOp = AsyncOperationManager.CreateOperation(asyncArgs.State);

            var state = new ExecuteState(asyncArgs.ExecuteCompleted, asyncOp);

            // Errors before the connect starts, DNS failure included, go to the callback instead
            // of being thrown; isExecuted is set as soon as BeginConnect is issued, before the
            // connection completes.
            try {
                var remoteAddress = DnsUtils.GetIPv4Address(request.Uri.Host, request.SendTimeout);
                request.client = new TcpClient();
                request.client.SendTimeout = request.SendTimeout;
                request.client.ReceiveTimeout = request.ReceiveTimeout;

                request.client.BeginConnect(remoteAddress, request.Uri.Port, request.EndAsyncConnect, state);
            }
            catch(Exception ex) {
                if(ex is ThreadAbortException ||
                   ex is StackOverflowException ||
                   ex is OutOfMemoryException) {
                    throw;
                }

                request.PostExecuteCompleteAsync(state, null, ex);
            }
            finally {
                request.isExecuted = true;
            }
        }

        /// <summary>
        /// Runs when the connect finishes; the response is read here, and the client is closed in
        /// finally whether the read succeeded or not.
        /// </summary>
        private void EndAsyncConnect(IAsyncResult connectResult) {
            var state = (ExecuteState)connectResult.AsyncState;
            try {
                client.EndConnect(connectResult);
                var response = ExecuteResponsePipe();
                PostExecuteCompleteAsync(state, response, null);
            }
            catch(Exception ex) {
                if(ex is ThreadAbortException ||
                    ex is StackOverflowException ||
                    ex is OutOfMemoryException) {
                    throw;
                }

                PostExecuteCompleteAsync(state, null, ex);
            }
            finally {
                client.Close();
            }
        }

        private void PostExecuteCompleteAsync(ExecuteState state, IClientHttpResponse response, Exception ex) {
            var asyncArgs = new ClientHttpRequestCompletedEventArgs(response, ex, isCancelled, state.AsyncOperation.UserSuppliedState);
            var postArgs = new ExecuteCallbackArgs<ClientHttpRequestCompletedEventArgs>(asyncArgs, state.ExecuteCompleted);
            state.AsyncOperation.PostOperationCompleted(ExecuteCompletedPostCallback, postArgs);
        }

        private static void ExecuteCompletedPostCallback(object arg) {
            var args = (ExecuteCallbackArgs<ClientHttpRequestCompletedEventArgs>)arg;
            // A null callback is allowed and is simply skipped.
            if(args.Callback != null) args.Callback(args.EventArgs);
        }

        protected void EnsureNotExecuted() {
            if(isExecuted) throw new InvalidOperationException("This request has been already executed.");
        }

        protected IClientHttpResponse ExecuteResponsePipe() {
            IClientHttpResponse response = null;

            // Disposing the network stream at the end is safe because SocketHttpResponse reads the
            // entire reply in its constructor.
            using(var rawStream = client.GetStream()) {
                Stream stream = rawStream;

                // AuthenticateAsClient uses the URI host as the server name and checks the
                // certificate through ValidateRemoteCertificate.
                if(Uri.Scheme.ToLower() == "https") {
                    stream = new SslStream(rawStream, false, ValidateRemoteCertificate);
                    var ssl = stream as SslStream;
                    ssl.AuthenticateAsClient(this.Uri.Host);
                }

                // The body delegate writes into memory first, so its length is known for
                // Content-Length before any byte goes out.
                using(var memStream = new MemoryStream()) {
                    if(this.body != null) this.body(memStream);

                    WriteRequestMessage(stream, memStream.ToArray());
                }

                response = new SocketHttpResponse(stream);
            }

            return response;
        }

        protected void WriteRequestMessage(Stream networkStream, byte[] bodyBytes = null) {
            var uri = Uri;
            var method = this.Method;

            // Content-Length is always written, 0 when there is no body, into this request's own
            // header collection.
            if(bodyBytes != null) this.headers.ContentLength = (long)bodyBytes.Length;
            else this.headers.ContentLength = 0L;

            var writer = new BinaryWriter(networkStream);

            var sb = new StringBuilder();
            // For path /a, query ?b=1 and port 443 this writes "GET /a?b=1 HTTP/1.1" and "Host:
            // <host>:443"; the port is included even when it is the scheme default.
            sb.AppendLine(method + " " + uri.PathAndQuery + " " + protocol);
            sb.AppendLine("Host: " + uri.Host + ":" + uri.Port);

            foreach(string key in headers) {
                sb.AppendLine(key + ": " + headers[key]);
            }

            // The empty line ends the header block, and the whole head is encoded as ASCII.
            writer.Write(Encoding.ASCII.GetBytes(sb.AppendLine().ToString()));

            if(bodyBytes != null && 0 < bodyBytes.Length) {
                writer.Write(bodyBytes);
            }

            // Flushed but not disposed, since disposing a BinaryWriter closes the stream that the
            // response is read from next.
            writer.Flush();
        }

        /// <summary>
        /// Overridable method for handling SSL verification
        /// </summary>
        /// <param name="sender">object which contains the SslPolicyErrors</param>
        /// <param name="certificate">That certificate</param>
        /// <param name="chain">the chain of certificates to verify that certificate is valid</param>
        /// <param name="sslPolicyErrors">Microsofts view on how well it'll work</param>
        protected virtual bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            // Accepts a certificate only when there are no policy errors; subclasses can override
            // this.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private class AsyncStateInfo {
            public SocketHttpRequest Request;
            public object State;
            public Action<ClientHttpRequestCompletedEventArgs> ExecuteCompleted;
        }

        /// <summary>
        /// Pairs the callback with the AsyncOperation, so EndAsyncConnect receives both through
        /// IAsyncResult.AsyncState.
        /// </summary>
        private class ExecuteState {
            public readonly Action<ClientHttpRequestCompletedEventArgs> ExecuteCompleted;
            public readonly AsyncOperation AsyncOperation;

            public ExecuteState(Action<ClientHttpRequestCompletedEventArgs> executeCompleted, AsyncOperation asyncOperation) {
                this.ExecuteCompleted = executeCompleted;
                this.AsyncOperation = asyncOperation;
            }
        }

        /// <summary>
        /// Bundles the event args with the callback, so the single-object post callback can invoke
        /// it.
        /// </summary>
        private class ExecuteCallbackArgs<A> where A : class {
            public A EventArgs;
            public Action<A> Callback;

            public ExecuteCallbackArgs(A eventArgs, Action<A> callback) {
                this.EventArgs = eventArgs;
                this.Callback = callback;
            }
        }
        #endregion
    }
}
