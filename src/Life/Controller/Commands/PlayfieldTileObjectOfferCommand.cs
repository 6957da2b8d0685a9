using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectOfferCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldTileObjectOfferCommand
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
        /// Initialisiert einen neuen PlayfieldTileObjectOfferCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldTileObjectOfferCommand( PlayfieldModule module )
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
            // Each branch unlocks input by itself once the model change is done. A trigger ID that
            // matches no branch leaves UnlockInput uncalled, and only ReleaseLock below runs.
            try
            {
                //Input des Spielers sperren
                System.Threading.Monitor.Enter(module.syncRoot);
                
                //Unterscheidung der Notifications ueber die ID im Trigger-Attribut
                if ( notification.GetID() == CustomNotificationBase<PlayfieldTileObjectReplaceOfferNotification>.ID )
                {
                    //angebotene Items 
                    PlayfieldTileObjectReplaceOfferNotification n = notification as PlayfieldTileObjectReplaceOfferNotification;
                    // The replace offer returns the new object, and its behaviour is set only
                    // after input has been unlocked.
                    TileObjectItem item = module.TileObjectOffer( n.OfferItem, n.PlayfieldItem, n.ReplaceTileObjectItem, n.IsDowngrade );
                    //Input wieder freigeben
                    System.Threading.Monitor.Exit(module.syncRoot);
                    //Objekt auf Verhalten setzen
                    module.TileObjectOfferBehaviour( item );
                }
                else if ( notification.GetID() == CustomNotificationBase<PlayfieldTileObjectPlaceOfferNotification>.ID )
                {
                    //angebotene Items 
                    PlayfieldTileObjectPlaceOfferNotification n = notification as PlayfieldTileObjectPlaceOfferNotification;
                    // A placement offer may return several objects; each one gets its behaviour
                    // after the unlock.
                    System.Collections.Generic.IEnumerable<TileObjectItem> items = module.TileObjectOffer( n.OfferItem, n.PlayfieldItem, n.PositionTileX, n.PositionTileZ, n.Rotation );
                    //Input wieder freigeben
                    System.Threading.Monitor.Exit(module.syncRoot);
                    //Objekte auf Verhalten setzen
                    foreach ( TileObjectItem item in items )
                    {
                        // If setting a behaviour fails here, the objects are already placed, and
                        // the error is still wrapped as a failed offer.
                        module.TileObjectOfferBehaviour( item );
                    }
                }
                else if ( notification.GetID() == CustomNotificationBase<PlayfieldTileObjectCancelOfferNotification>.ID )
                {
                    //angebotenes Item
                    PlayfieldTileObjectCancelOfferNotification n = notification as PlayfieldTileObjectCancelOfferNotification;
                    // Cancelling sets no behaviour, because no new object comes out of it.
                    module.StopOffer( n.TileObjectItem );
                    //Input wieder freigeben
                    System.Threading.Monitor.Exit(module.syncRoot);
                }
            }
            catch ( Exception e )
            {
                throw new PlayfieldModuleException( "Das Angebot für die Platzierung, Änderung deines Spielfeldobjekts konnte nicht ausgeführt oder abgebrochen werden." + e.Message, e );
            }
            finally
            {
                // ReleaseLock always runs, also after an exception, so a failed step does not
                // leave input locked.
                Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
            }
        }

        #endregion

    }
}
