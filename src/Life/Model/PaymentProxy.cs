/*
 * Connects offers to an IPaymentImplementor. It requests the merchandise list for the offers'
 * product ids and relays the answer, with the caller's owner, as a PaymentRetrievedNotification.
 * Purchases are requested one unit at a time. Every purchase result is sent as a
 * PaymentPurchasedNotification, whether the implementor's PurchaseResult event raises it or it is
 * produced locally for an empty payload. The constructor attaches the handler to the implementor,
 * so the implementor passed in must not be null.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;

namespace Life.Model
{
  public sealed class PaymentProxy : CustomProxy<PaymentProxy>
  {
    private IPaymentImplementor paymentImplementor;

    public PaymentProxy(IPaymentImplementor implementor)
    {
      paymentImplementor = implementor;
      paymentImplementor.PurchaseResult += new Action<PaymentResult, PaymentVerifyData>(this.OnPurchased);
    }

    public void A(IEnumerable<OfferItem> offers, object owner)
    {
      IEnumerable<OfferItem> source;
      IEnumerable<string> productIds;
      source = offers;
      productIds = source.Select<OfferItem, string>(new Func<OfferItem, string>(PaymentProxy.GetProductId));
      // The callback captures owner, so each retrieved notification carries the owner of the
      // request that caused it.
      paymentImplementor.RequestMerchandiseList(productIds, new Action<PaymentResult, IEnumerable<PaymentProduct>>((result, products) =>
      {
        IView view;
        PaymentRetrievedNotification notification;
        view = A();
        notification = new PaymentRetrievedNotification();
        notification.Result = result;
        notification.PaymentProducts = products;
        notification.Owner = owner;
        ((INotifier)view).NotifyObservers((IViewNotification)notification);
      }));
    }

    public void A(string productId, string payload)
    {
      // A null or empty payload never reaches the implementor; instead, observers get a
      // NotAvailable result with null verify data at once.
      if (!string.IsNullOrEmpty(payload))
      {
        paymentImplementor.RequestPurchase(productId, 1, payload);
      }
      else
      {
        OnPurchased(PaymentResult.NotAvailable, (PaymentVerifyData)null);
      }
    }

    private void OnPurchased(PaymentResult result, PaymentVerifyData verifyData)
    {
      IView view;
      PaymentPurchasedNotification notification;
      view = A();
      notification = new PaymentPurchasedNotification();
      notification.Result = result;
      notification.VerifyResult = verifyData;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    private static string GetProductId(OfferItem offer)
    {
      // The product id sent to the implementor for each offer is offer.e().bC.
      return offer.e().bC;
    }
  }
}
