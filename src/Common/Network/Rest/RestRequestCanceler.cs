/*
 * Wraps either a bare URI and HTTP method or a live client request, so callers can see what a
 * request targets and cancel it. When a request object is held, Method and Uri are read from it;
 * otherwise they come from the values given to the other constructor, and Cancel does nothing.
 */
using Common.Network.Http;
using Common.Network.Http.Client;
using System;

namespace Common.Network.Rest {

  /// <summary>
  /// An object for canceling REST requests
  /// </summary>
  public class RestRequestCanceler {
    /// <summary>
    /// Initializes a new instance of RestRequestCanceler class
    /// </summary>
    /// <param name="uri">The URI</param>
    /// <param name="method">The HTTP method</param>
    internal RestRequestCanceler(Uri uri, HttpMethod method) {
      this.uri = uri;
      this.method = method;
    }

    /// <summary>
    /// Initializes a new instance of RestRequestCanceler class
    /// </summary>
    /// <param name="request">The request</param>
    internal RestRequestCanceler(IClientHttpRequest request) {
      this.request = request;
    }

    /// <summary>
    /// Gets the HTTP method of the request
    /// </summary>
    public HttpMethod Method {
      // Each constructor fills only one side, so the null check on request picks whichever source
      // was set.
      get { return request == null ? method : request.Method; }
    }

    /// <summary>
    /// Gets the URI of the request
    /// </summary>
    public Uri Uri {
      get { return request == null ? uri : request.Uri; }
    }

    /// <summary>
    /// Cancels the request
    /// </summary>
    public void Cancel() {
      if (request != null) {
        request.CancelAsync();
      }
    }

    private readonly Uri uri;
    private readonly HttpMethod method;
    private readonly IClientHttpRequest request;
  } // class RestRequestCanceler
} // namespace Common.Network.Rest
