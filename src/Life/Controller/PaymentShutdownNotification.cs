/*
 * Notification with no data that PaymentShutdownCommand acts on.
 */
namespace Life.Controller
{
    using Common.Mvc;

    public sealed class PaymentShutdownNotification : CustomControllerNotification<PaymentShutdownNotification>
    {
    }
}
