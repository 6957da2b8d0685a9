/*
 * Carries a purchase result and its verify data. PaymentProxy fills only those two fields, so
 * ProductId, OrderId and Message keep their defaults there.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PaymentPurchasedNotification : CustomViewNotification<PaymentPurchasedNotification>
  {
    public PaymentResult Result;
    public PaymentVerifyData VerifyResult;
    public string ProductId;
    public string OrderId;
    public string Message;
  }
}
