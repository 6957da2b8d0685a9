/*
 * Carries the result of a merchandise-list request, the products returned and the owner passed to
 * PaymentProxy.A.
 */
using System.Collections.Generic;
using Common.Mvc;

namespace Life.Model
{
  public sealed class PaymentRetrievedNotification : CustomViewNotification<PaymentRetrievedNotification>
  {
    public PaymentResult Result;
    public IEnumerable<PaymentProduct> PaymentProducts;
    public object Owner;
  }
}
