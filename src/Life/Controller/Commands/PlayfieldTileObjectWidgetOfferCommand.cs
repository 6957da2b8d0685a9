using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectWidgetOfferCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldTileObjectWidgetOfferCommand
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
        /// Initialisiert einen neuen PlayfieldTileObjectWidgetOfferCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldTileObjectWidgetOfferCommand( PlayfieldModule module )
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
            // Input stays locked while the widget offer runs. A trigger ID that matches neither
            // branch only locks and unlocks again.
            try
            {
                //Input des Spielers sperren
                System.Threading.Monitor.Enter(module.syncRoot);

                //Unterscheidung der Notifications ueber die ID im Trigger-Attribut
                if ( notification.GetID() == CustomNotificationBase<PlayfieldTileObjectBookWidgetNotification>.ID )
                {
                    //angebotene Items 
                    PlayfieldTileObjectBookWidgetNotification n = notification as PlayfieldTileObjectBookWidgetNotification;
                    // Booking a widget needs only the offer and the owning object; the widget item
                    // is made from the offer.
                    module.PlayfieldTileObjectWidgetOffer( n.OfferItem, n.Owner );
                }
                else if ( notification.GetID() == CustomNotificationBase<PlayfieldTileObjectRemoveWidgetNotification>.ID )
                {
                    //angebotenes Item
                    PlayfieldTileObjectRemoveWidgetNotification n = notification as PlayfieldTileObjectRemoveWidgetNotification;
                    // Removing a widget needs the owning object and the exact widget item to take
                    // off it.
                    module.TileObjectWidgetRemove( n.OfferItem, n.Owner, n.WidgetItem );
                }

                //Input wieder freigeben
                System.Threading.Monitor.Exit(module.syncRoot);
            }
            catch ( Exception e )
            {
                throw new PlayfieldModuleException( "Das Angebot für die Platzierung bzw. Entfernung des Objekts konnte nicht ausgeführt oder abgebrochen werden." + e.Message, e );
            }
            finally
            {
                // This runs on every path, so a failed offer still releases the lock.
                Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
            }
        }

        #endregion

    }
}
