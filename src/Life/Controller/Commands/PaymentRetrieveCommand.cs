/*
 * Forwards the offer items and owner of a PaymentRetrieveNotification to A on the payment module's
 * PaymentProxy and rethrows any failure as PaymentModuleException with ProcessCmdException.MESSAGE
 * prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using System;

    internal sealed class PaymentRetrieveCommand : SimpleCommand
    {
        private readonly PaymentModule module;

        public PaymentRetrieveCommand(PaymentModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                // The as-cast gives null for another notification type, and the resulting
                // exception is wrapped too.
                PaymentRetrieveNotification notification2 = notification as PaymentRetrieveNotification;
                this.module.PaymentProxy.A(notification2.OfferItems, notification2.Owner);
            }
            catch (Exception exception)
            {
                throw new PaymentModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
            }
        }
    }
}
