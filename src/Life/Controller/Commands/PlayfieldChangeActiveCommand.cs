using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldChangeActiveCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldChangeActiveCommand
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
        /// Initialisiert einen neuen PlayfieldChangeActiveCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldChangeActiveCommand( PlayfieldModule module )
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
            // A notification of another type gives null here, and only the missing-item case below
            // is turned into a PlayfieldModuleException.
            PlayfieldChangeActiveNotification n = notification as PlayfieldChangeActiveNotification;
            if ( n != null && n.Item == null )
            {
                // The ArgumentNullException is only built to carry the parameter name; its message
                // is added to the outer message and it becomes the inner exception.
                ArgumentNullException e = new ArgumentNullException( "notification.Item" );
                throw new PlayfieldModuleException( "Der übergebene PlayfieldChangeActiveNotification beinhaltet nicht alle benötigten Daten." + e.Message, e );
            }

            // The playfield item is handed on to the proxy as it came, with no other checks here.
            module.PlayfieldProxy.a( n.Item );
        }

        #endregion

    }
}
