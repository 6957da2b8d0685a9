/*
 * Applies optional count and share changes to one offer item, or to each item of a list, through
 * OfferModule.UpdateOfferItem with the proxy call enabled. It then hands the same item or list to
 * the callback, if one is set. Errors are wrapped in OfferModuleException with
 * UpdateCmdException.MESSAGE prefixed. OfferModule registers one instance of this command for each
 * of the two update notification IDs.
 */
namespace Life.Controller.Commands
{
    using Common.Mvc;
    using Life.Controller.Module;
    using Life.Model;
    using System;

    internal sealed class OfferUpdateCommand : SimpleCommand
    {
        private readonly OfferModule module;

        public OfferUpdateCommand(OfferModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            // Other notification IDs fall through without any effect.
            if (notification.GetID() == CustomNotificationBase<OfferUpdateSingleNotification>.ID)
            {
                OfferUpdateSingleNotification notification2 = notification as OfferUpdateSingleNotification;
                try
                {
                    this.module.UpdateOfferItem(notification2.OfferItem, notification2.Count, notification2.Share, notification2.Owner, true);
                    if (notification2.Callback != null)
                    {
                        notification2.Callback(notification2.OfferItem);
                    }
                }
                catch (Exception exception)
                {
                    throw new OfferModuleException(UpdateCmdException.MESSAGE + exception.Message, exception);
                }
            }
            else if (notification.GetID() == CustomNotificationBase<OfferUpdateListNotification>.ID)
            {
                OfferUpdateListNotification notification3 = notification as OfferUpdateListNotification;
                try
                {
                    // Every item gets the same Count and Share. If one update throws, the items
                    // before it stay updated and the callback is not called.
                    foreach (OfferItem item2 in notification3.OfferItems)
                    {
                        this.module.UpdateOfferItem(item2, notification3.Count, notification3.Share, notification3.Owner, true);
                    }
                    if (notification3.Callback != null)
                    {
                        notification3.Callback(notification3.OfferItems);
                    }
                }
                catch (Exception exception2)
                {
                    throw new OfferModuleException(UpdateCmdException.MESSAGE + exception2.Message, exception2);
                }
            }
        }
    }
}
