using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldHarvestBuildingProduceOfferCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldHarvestBuildingProduceOfferCommand
        : SimpleCommand
    {

        #region Felder

        /// <summary>
        /// Das Modul auf den der Befehl ausgefuehrt wird.
        /// </summary>
        private readonly PlayfieldModule module;

        #endregion


        #region Konstruktoren

        /// <summary>
        /// Initialisiert einen neuen PlayfieldHarvestBuildingProduceOfferCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldHarvestBuildingProduceOfferCommand( PlayfieldModule module )
        {
            // The module is kept for the command's whole life, and every Execute call works on it.
            this.module = module;
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Verarbeitet eine Notification.
        /// </summary>
        /// <param name="notification">Die Notification die verarbeitet werden soll.</param>
        public override void Execute( IControllerNotification notification )
        {
            // Input is locked for the whole change; a trigger ID that matches neither branch only
            // locks and unlocks again.
            try
            {
                //Input des Spielers sperren
                System.Threading.Monitor.Enter(module.syncRoot);

                //Unterscheidung der Notifications ueber die ID im Trigger-Attribut
                if ( notification.GetID() == CustomNotificationBase<PlayfieldHarvestBuildingExecuteProduceOfferNotification>.ID )
                {
                    //angebotene Items 
                    PlayfieldHarvestBuildingExecuteProduceOfferNotification n = notification as PlayfieldHarvestBuildingExecuteProduceOfferNotification;
                    // The parent building and the building on offer are passed as two separate
                    // items, and the offer item travels with them.
                    module.PlayfieldHarvestBuildingProduceOffer( n.OfferItem, n.ParentHarvestBuildingItem, n.OfferHarvestBuildingItem );
                }
                else if ( notification.GetID() == CustomNotificationBase<PlayfieldHarvestBuildingCancelProduceOfferNotification>.ID )
                {
                    //angebotene Items 
                    PlayfieldHarvestBuildingCancelProduceOfferNotification n = notification as PlayfieldHarvestBuildingCancelProduceOfferNotification;
                    // Cancelling needs only the building on offer; no offer item is passed.
                    module.StopOffer( n.OfferHarvestBuildingItem );
                }

                //Input wieder freigeben
                System.Threading.Monitor.Exit(module.syncRoot);
            }
            catch ( Exception e )
            {
                // Any failure, from either branch or from the lock calls, is turned into one
                // PlayfieldModuleException.
                throw new PlayfieldModuleException( "Das Angebot für die Produktion konnte nicht ausgeführt oder abgebrochen werden." + e.Message, e );
            }
            finally
            {
                // This runs on success and on failure, after the error is wrapped, so the lock is
                // always released even when UnlockInput was skipped by an exception.
                Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
            }
        }

        #endregion

    }
}
