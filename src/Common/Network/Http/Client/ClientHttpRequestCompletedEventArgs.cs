/*
 * Carries the outcome of an asynchronous request to its callback: the response, or else the error,
 * plus the cancelled flag and the caller's state, which go to the AsyncCompletedEventArgs base.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace Common.Network.Http.Client {
    public sealed class ClientHttpRequestCompletedEventArgs : AsyncCompletedEventArgs {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IClientHttpResponse Response { get; private set; }

        public ClientHttpRequestCompletedEventArgs(IClientHttpResponse response, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.Response = response;
        }
    }
}
