using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectPlaceCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldTileObjectPlaceCommand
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
        /// Initialisiert einen neuen PlayfieldTileObjectPlaceCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldTileObjectPlaceCommand( PlayfieldModule module )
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
            PlayfieldTileObjectPlaceNotification n = notification as PlayfieldTileObjectPlaceNotification;
            if ( n != null )
            {
                try
                {
                    //Input des Spielers sperren
                    System.Threading.Monitor.Enter(module.syncRoot);

                    //platziere das Item
                    module.TileObjectImport( n.TileObjectItem, n.PlayfieldItem, n.PositionTileX, n.PositionTileZ, n.Rotation );

                    //Input wieder freigeben
                    System.Threading.Monitor.Exit(module.syncRoot);

                    //Setze das Verhalten des Objekts, wenn notwendig
                    if ( n.SetBehaviour )
                    {
                        // The behaviour tree is set only on request, and only after input is
                        // unlocked again.
                        module.TileObjectOfferBehaviour( n.TileObjectItem );
                    }

                    // A low score push goes out only after a placement that did not fail; it is
                    // sent through the controller, not the module.
                    Controller.SendNotification( new ProgressPushScoreNotification
                                    {
                                        Weight = ProgressScoreWeight.BelowLow,
                                    } );
                }
                catch ( Exception ex )
                {
                    // Errors from placing, from setting the behaviour or from sending the score
                    // are all wrapped in one exception.
                    throw new PlayfieldModuleException( "Das Objekt konnte nicht platziert werden." + ex.Message, ex );
                }
                finally
                {
                    // This runs on every path, so the lock is released even if PlaceTileObject
                    // throws before UnlockInput.
                    Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
                }
            }
        }

        #endregion

    }
}
