using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldZoneOfferCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldZoneOfferCommand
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
        /// Initialisiert einen neuen PlayfieldZoneOfferCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldZoneOfferCommand( PlayfieldModule module )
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
            // A notification of another type is ignored, and its lock is never taken.
            PlayfieldZoneOfferNotification n = notification as PlayfieldZoneOfferNotification;
            if ( n != null )
            {
                try
                {
                    //Input des Spielers sperren
                    System.Threading.Monitor.Enter(module.syncRoot);
                    
                    //Zonen Vorhandensein prüfen, Angebotsliste erstellen
                    System.Collections.Generic.IEnumerable<PlayfieldZoneItem> items = module.PlayfieldZoneOffer( n.OfferItem, n.PlayfieldItem );

                    //Input wieder freigeben
                    System.Threading.Monitor.Exit(module.syncRoot);

                    // Zones are created after the unlock, one at a time. If one fails, the earlier
                    // zones stay and the error is still wrapped.
                    foreach ( PlayfieldZoneItem item in items )
                    {
                        //Zone erstellen
                        module.TileObjectOfferBehaviour( item );
                    }
                }
                catch ( Exception e )
                {
                    throw new PlayfieldModuleException( "Das Angebot für die Anschaffung deines Weidegebiets konnte nicht ausgeführt werden." + e.Message, e );
                }
                finally
                {
                    // ReleaseLock always runs, also after an exception, so a failed step does not
                    // leave input locked.
                    Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
                }
            }
        }

        #endregion
    }
}
