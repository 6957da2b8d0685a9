/*
 * Dispatches each trust-account notification by its ID to the matching PlayerModule operation
 * (store books loans, clear collects them, debit books premature loans), bracketed by calls on the
 * player proxy. After a successful dispatch it sends a normal-weight progress score notification;
 * any exception is rethrown as a PlayerModuleException that keeps the original as its inner
 * exception.
 */
using System;
using Life.Controller.Module;
using Common.Mvc;

namespace Life.Controller.Commands
{
    internal sealed class PlayerTrustAccountCommand : SimpleCommand
    {
        private readonly PlayerModule module;

        public PlayerTrustAccountCommand(PlayerModule module)
        {
            this.module = module;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                module.PlayerProxy.B();

                // A notification with any other ID skips all three branches but still reaches D()
                // and the score notification below.
                if (notification.GetID() == PlayerTrustAccountStoreNotification.ID)
                {
                    var storeNotification = notification as PlayerTrustAccountStoreNotification;
                    module.BookLoans(storeNotification.Invoices, storeNotification.ParentItem);
                }
                else if (notification.GetID() == PlayerTrustAccountClearNotification.ID)
                {
                    var clearNotification = notification as PlayerTrustAccountClearNotification;
                    module.CollectLoans(clearNotification.ParentItem);
                }
                else if (notification.GetID() == PlayerTrustAccountDebitNotification.ID)
                {
                    var debitNotification = notification as PlayerTrustAccountDebitNotification;
                    module.BookPrematureLoans(debitNotification.ParentItem);
                }
                module.PlayerProxy.D();
                var controller = Controller;
                controller.SendNotification(new ProgressPushScoreNotification
                {
                    Weight = ProgressScoreWeight.Normal
                });
            }
            catch (Exception e)
            {
                throw new PlayerModuleException(za.bhw.vW() + e.Message, e);
            }
            finally
            {
                // Runs on both the success and failure paths, including when B() itself throws.
                module.PlayerProxy.c();
            }
        }
    }
}
