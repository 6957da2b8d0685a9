/*
 * Carries the PaymentProduct that PaymentPurchaseCommand passes to PaymentModule.Purchase.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;

    public sealed class PaymentPurchaseNotification : CustomControllerNotification<PaymentPurchaseNotification>
    {
        public PaymentProduct PaymentProduct;
    }
}
