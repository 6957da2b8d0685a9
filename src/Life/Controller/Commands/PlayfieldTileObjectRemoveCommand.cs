using System;

using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectRemoveCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldTileObjectRemoveCommand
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
        /// Initialisiert einen neuen PlayfieldTileObjectRemoveCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldTileObjectRemoveCommand( PlayfieldModule module )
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
            try
            {
                // The cast is done inside the try block, so any error after it is wrapped like an
                // error from the removal.
                PlayfieldTileObjectRemoveNotification n = notification as PlayfieldTileObjectRemoveNotification;

                //Input des Spielers sperren
                System.Threading.Monitor.Enter(module.syncRoot);
                //entferne das Objekt
                module.TileObjectRemove( n.TileObjectItem );

                //Input wieder freigeben
                System.Threading.Monitor.Exit(module.syncRoot);
            }
            catch ( Exception e )
            {
                // The cause is kept as the inner exception, and its message is added to the end of
                // the text.
                throw new PlayfieldModuleException( "Das Objekt konnte nicht zerstört werden." + e.Message, e );
            }
            finally
            {
                // ReleaseLock runs on success and on failure, so input is never left locked by
                // this command.
                Common.Utility.ThreadingHelper.TryReleaseLock(module.syncRoot);
            }
        }

        #endregion

    }
}
