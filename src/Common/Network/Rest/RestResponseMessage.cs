using Common.Network.Http;
using Common.Network.Http.Client;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Common.Network.Rest {

  /// <summary>
  /// The status, headers and body of one response, read into memory. A request that got no
  /// response keeps its exception in Error and has status 0 and no content.
  /// </summary>
  public class RestResponseMessage {
    internal RestResponseMessage(IClientHttpResponse response, Exception error) {
      Error = error;
      Headers = new HttpHeaders();
      body = new byte[0];
      if (response != null) {
        using (response) {
          StatusCode = response.StatusCode;
          Headers = response.Headers;
          if (response.BodyStream != null) {
            var memory = new MemoryStream();
            response.BodyStream.CopyTo(memory);
            body = memory.ToArray();
          }
        }
      }
    }

    public Exception Error { get; private set; }

    public HttpStatusCode StatusCode { get; private set; }

    public HttpHeaders Headers { get; private set; }

    public bool IsSuccess {
      get { return Error == null && (int)StatusCode >= 200 && (int)StatusCode < 300; }
    }

    public bool IsError {
      get { return Error != null || (int)StatusCode >= 400; }
    }

    public bool HasContent {
      get { return body.Length > 0; }
    }

    public string Content {
      get { return ReadAsText(); }
    }

    public string ReadAsText() {
      return Encoding.UTF8.GetString(body);
    }

    /// <summary>
    /// The body as string, byte[] or Stream.
    /// </summary>
    public T ReadAs<T>() {
      object result;
      if (typeof(T) == typeof(byte[])) result = body;
      else if (typeof(Stream).IsAssignableFrom(typeof(T))) result = new MemoryStream(body, false);
      else result = ReadAsText();
      return (T)result;
    }

    private readonly byte[] body;
  } // class RestResponseMessage
} // namespace Common.Network.Rest
