/*
 * Calls PaymentModule.Setup with the HandleHistory flag of a PaymentStartupNotification and
 * rethrows any failure as PaymentModuleException with ProcessCmdException.MESSAGE prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using System;

    internal sealed class PaymentStartupCommand : SimpleCommand
    {
        private readonly PaymentModule module;

        public PaymentStartupCommand(PaymentModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                // A notification of another type yields null here, and the resulting exception is
                // wrapped like any other.
                PaymentStartupNotification notification2 = notification as PaymentStartupNotification;
                this.module.Setup(notification2.HandleHistory);
            }
            catch (Exception exception)
            {
                throw new PaymentModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
            }
        }
    }
}
