using System;
using System.IO;

namespace Common.Network.Http.Client {
    public interface IClientHttpRequest {
        HttpMethod Method { get; }
        Uri Uri { get; }
        HttpHeaders Headers { get; }
        Action<Stream> Body { set; }

        IClientHttpResponse Execute();
        void ExecuteAsync(object asyncState, Action<ClientHttpRequestCompletedEventArgs> callback);
        void CancelAsync();
    }

    public interface IClientHttpResponse : IDisposable {
        HttpHeaders Headers { get; }
        Stream BodyStream { get; }
        System.Net.HttpStatusCode StatusCode { get; }
        string StatusMessage { get; }
    }

    public interface IClientHttpRequestFactory {
        IClientHttpRequest CreateRequest(Uri uri, HttpMethod method);
    }

    /// <summary>
    /// Sees each request before it is sent, e.g. to sign it.
    /// </summary>
    public interface IClientHttpRequestBeforeInterceptor {
        void Request(IClientHttpRequest request);
    }
}
