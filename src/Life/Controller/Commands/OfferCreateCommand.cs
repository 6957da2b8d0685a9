/*
 * Handles the two offer-creation notifications by their IDs. The single form passes one definition
 * with its count, share, owner, limit offset and trade-ins to OfferModule.Create, and the list
 * form passes a collection of definitions. Each result goes to the notification's callback when
 * one is set. Any exception, including one thrown by a callback, is rethrown as
 * OfferModuleException with ProcessCmdException.MESSAGE prefixed.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using Life.Model;
    using System;
    using System.Collections.Generic;

    internal sealed class OfferCreateCommand : SimpleCommand
    {
        private readonly OfferModule module;

        public OfferCreateCommand(OfferModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                // An ID that matches neither branch does nothing and raises no error.
                if (notification.GetID() == CustomNotificationBase<OfferCreateSingleNotification>.ID)
                {
                    OfferCreateSingleNotification create = notification as OfferCreateSingleNotification;
                    OfferItem offerItem = this.module.Create(create.Definition, create.Count, create.Share, create.Owner, create.LimitOffset, create.TradeIns);
                    if (create.Callback != null)
                    {
                        create.Callback(offerItem);
                    }
                }
                else if (notification.GetID() == CustomNotificationBase<OfferCreateListNotification>.ID)
                {
                    OfferCreateListNotification create2 = notification as OfferCreateListNotification;
                    ICollection<OfferItem> offerItems = this.module.Create(create2.Definitions, create2.Owner, create2.LimitOffset, create2.TradeIns);
                    if (create2.Callback != null)
                    {
                        create2.Callback(offerItems);
                    }
                }
            }
            catch (Exception exception)
            {
                throw new OfferModuleException(ProcessCmdException.MESSAGE + exception.Message, exception);
            }
        }
    }
}
