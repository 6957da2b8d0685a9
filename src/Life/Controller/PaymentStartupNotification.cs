/*
 * HandleHistory defaults to true and is passed on to PaymentModule.Setup.
 */
namespace Life.Controller
{
    using Common.Mvc;

    public sealed class PaymentStartupNotification : CustomControllerNotification<PaymentStartupNotification>
    {
        public bool HandleHistory = true;
    }
}
