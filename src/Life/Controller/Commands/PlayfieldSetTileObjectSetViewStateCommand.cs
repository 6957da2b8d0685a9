using System;

using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectSetViewStateCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldSetTileObjectSetViewStateCommand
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
        /// Initialisiert einen neuen PlayfieldSetTileObjectSetViewStateCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldSetTileObjectSetViewStateCommand( PlayfieldModule module )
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
            // A notification of another type is ignored without any error.
            PlayfieldTileObjectSetViewStateNotification n = notification as PlayfieldTileObjectSetViewStateNotification;
            if ( n != null )
            {
                try
                {
                    // Only the view state changes here; input is not locked for this change.
                    module.PlayfieldProxy.A( n.TileObjectItem, n.ViewState );
                }
                catch ( Exception ex )
                {
                    // Proxy errors are wrapped, and the original error is kept as the inner
                    // exception.
                    throw new PlayfieldModuleException( "Das Verhalten des Spielfeldobjekts kann nicht verändert werden." + ex.Message, ex );
                }
            }
        }

        #endregion

    }
}
