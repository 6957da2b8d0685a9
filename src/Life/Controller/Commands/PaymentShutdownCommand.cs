/*
 * Calls PaymentModule.Shutdown and rethrows any failure as PaymentModuleException with
 * ProcessCmdException.MESSAGE prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using System;

    internal sealed class PaymentShutdownCommand : SimpleCommand
    {
        private readonly PaymentModule module;

        public PaymentShutdownCommand(PaymentModule module)
        {
            this.module = module;
        }

        /// <summary>
        /// The notification argument is never read, so any notification routed here triggers the
        /// shutdown.
        /// </summary>
        public override void Execute(IControllerNotification notification)
        {
            try
            {
                this.module.Shutdown();
            }
            catch (Exception exception)
            {
                throw new PaymentModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
            }
        }
    }
}
