using Common.Network.Http;
using Common.Network.Http.Client;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Common.Network.Rest {

  /// <summary>
  /// Sends requests to addresses relative to the base URI through the request factory. Uri
  /// variables fill the {0}, {1}, ... placeholders of the address. The synchronous calls keep a
  /// failure in the response's Error; the asynchronous ones report it to the callback.
  /// </summary>
  public class RestClient {
    public RestClient(IClientHttpRequestFactory requestFactory, Uri baseUri) {
      this.requestFactory = requestFactory;
      this.baseUri = baseUri;
    }

    public RestResponseMessage Get<T>(string url, params object[] uriVariables) {
      return Execute(CreateRequest(HttpMethod.GET, url, uriVariables, null));
    }

    public RestRequestCanceler MakeGetAsync<T>(string url, string query, Action<RestAsyncCompletedEventArgs> callback, params object[] uriVariables) {
      return ExecuteAsync(CreateRequest(HttpMethod.GET, url + query, uriVariables, null), callback);
    }

    public RestResponseMessage Post<T>(string url, params object[] uriVariables) {
      return Execute(CreateRequest(HttpMethod.POST, url, uriVariables, null));
    }

    public RestResponseMessage PostUrl<T>(string url, object request) {
      return Execute(CreateRequest(HttpMethod.POST, url, null, request));
    }

    public RestRequestCanceler PostUrlAsync<T>(string url, object request, Action<RestAsyncCompletedEventArgs> callback) {
      return ExecuteAsync(CreateRequest(HttpMethod.POST, url, null, request), callback);
    }

    public RestResponseMessage Put<T>(string url, object request, params object[] uriVariables) {
      return Execute(CreateRequest(HttpMethod.PUT, url, uriVariables, request));
    }

    public RestResponseMessage PutUrl(string url, HttpEntity entity) {
      return Execute(CreateRequest(HttpMethod.PUT, url, null, entity));
    }

    public RestRequestCanceler PutUrlAsync(string url, HttpEntity entity, Action<RestAsyncCompletedEventArgs> callback) {
      return ExecuteAsync(CreateRequest(HttpMethod.PUT, url, null, entity), callback);
    }

    private IClientHttpRequest CreateRequest(HttpMethod method, string url, object[] uriVariables, object request) {
      if (uriVariables != null && uriVariables.Length > 0) {
        var escaped = new object[uriVariables.Length];
        for (int i = 0; i < escaped.Length; i++) {
          escaped[i] = Uri.EscapeDataString(Convert.ToString(uriVariables[i], CultureInfo.InvariantCulture) ?? string.Empty);
        }
        url = string.Format(CultureInfo.InvariantCulture, url, escaped);
      }
      var clientRequest = requestFactory.CreateRequest(baseUri == null ? new Uri(url) : new Uri(baseUri, url), method);

      var entity = request as HttpEntity;
      if (entity != null) {
        foreach (string name in entity.Headers) {
          clientRequest.Headers[name] = entity.Headers[name];
        }
        request = entity.Body;
      }
      if (request != null) {
        byte[] bytes = request as byte[];
        var stream = request as Stream;
        if (stream != null) {
          var memory = new MemoryStream();
          stream.CopyTo(memory);
          bytes = memory.ToArray();
        } else if (bytes == null) {
          bytes = Encoding.UTF8.GetBytes(Convert.ToString(request, CultureInfo.InvariantCulture));
        }
        clientRequest.Body = body => body.Write(bytes, 0, bytes.Length);
      }
      return clientRequest;
    }

    private static RestResponseMessage Execute(IClientHttpRequest request) {
      try {
        return new RestResponseMessage(request.Execute(), null);
      } catch (Exception ex) {
        return new RestResponseMessage(null, ex);
      }
    }

    private static RestRequestCanceler ExecuteAsync(IClientHttpRequest request, Action<RestAsyncCompletedEventArgs> callback) {
      request.ExecuteAsync(null, args => {
        var response = new RestResponseMessage(args.Response, args.Error);
        if (callback != null) callback(new RestAsyncCompletedEventArgs(response, args.Error, args.Cancelled, args.UserState));
      });
      return new RestRequestCanceler(request);
    }

    private readonly IClientHttpRequestFactory requestFactory;
    private readonly Uri baseUri;
  } // class RestClient
} // namespace Common.Network.Rest
