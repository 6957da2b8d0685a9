/*
 * Carries offer items and their owner for PaymentRetrieveCommand to forward to the payment proxy.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;
    using System.Collections.Generic;

    public sealed class PaymentRetrieveNotification : CustomControllerNotification<PaymentRetrieveNotification>
    {
        public IList<OfferItem> OfferItems;
        public object Owner;
    }
}
