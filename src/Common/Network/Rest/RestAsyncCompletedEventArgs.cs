using System;
using System.ComponentModel;

namespace Common.Network.Rest {

  public class RestAsyncCompletedEventArgs : AsyncCompletedEventArgs {
    public RestAsyncCompletedEventArgs(RestResponseMessage response, Exception error, bool cancelled, object userState)
      : base(error, cancelled, userState) {
      Response = response;
    }

    public RestResponseMessage Response { get; private set; }

    /// <summary>
    /// Throws the request's error, if any.
    /// </summary>
    public new void RaiseExceptionIfNecessary() {
      base.RaiseExceptionIfNecessary();
    }
  } // class RestAsyncCompletedEventArgs
} // namespace Common.Network.Rest
