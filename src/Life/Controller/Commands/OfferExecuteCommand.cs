/*
 * Runs OfferModule.Execute for an OfferExecuteNotification and passes the booked flag and booked
 * items to its callback, if one is set. Failures, including a PlayerModuleException rethrown by
 * Execute, are wrapped in OfferModuleException with ProcessCmdException.MESSAGE prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using Life.Model;
    using System;
    using System.Collections.Generic;

    internal sealed class OfferExecuteCommand : SimpleCommand
    {
        private readonly OfferModule module;

        public OfferExecuteCommand(OfferModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            OfferExecuteNotification notification2 = notification as OfferExecuteNotification;
            // A notification of any other type is ignored without an exception.
            if (notification2 != null)
            {
                try
                {
                    IList<RootItem> bookedItems;
                    bool result = this.module.Execute(notification2.OfferItem, out bookedItems, notification2.Owner);
                    if (notification2.Callback != null)
                    {
                        notification2.Callback(result, bookedItems);
                    }
                }
                catch (Exception exception)
                {
                    throw new OfferModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
                }
            }
        }
    }
}
