using System;

namespace Life.Controller
{
  /// <summary>Payment module exception.</summary>
  public sealed class PaymentModuleException : Exception
  {
    /// <summary>Initializes a new instance of the <see cref="Life.Controller.PaymentModuleException"/> class.</summary>
    /// <param name="message">Message.</param>
    public PaymentModuleException(string message)
      : base(message)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.PaymentModuleException"/> class.</summary>
    /// <param name="message">Message.</param>
    /// <param name="inner">Inner.</param>
    public PaymentModuleException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.PaymentModuleException"/> class.</summary>
    /// <param name="info">Info.</param>
    /// <param name="context">Context.</param>
    private PaymentModuleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
    }
  }
}
