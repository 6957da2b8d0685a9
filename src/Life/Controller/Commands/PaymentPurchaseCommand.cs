/*
 * Passes the PaymentProduct of a PaymentPurchaseNotification to PaymentModule.Purchase and
 * rethrows any failure as PaymentModuleException with ProcessCmdException.MESSAGE prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using System;

    internal sealed class PaymentPurchaseCommand : SimpleCommand
    {
        private readonly PaymentModule module;

        public PaymentPurchaseCommand(PaymentModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                // A notification of another type casts to null, and the exception raised by
                // reading it is wrapped like any other.
                PaymentPurchaseNotification notification2 = notification as PaymentPurchaseNotification;
                this.module.Purchase(notification2.PaymentProduct);
            }
            catch (Exception exception)
            {
                throw new PaymentModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
            }
        }
    }
}
