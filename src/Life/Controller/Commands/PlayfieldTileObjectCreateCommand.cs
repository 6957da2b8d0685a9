using System;

using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldTileObjectCreateCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldTileObjectCreateCommand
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
        /// Initialisiert einen neuen PlayfieldTileObjectCreateCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldTileObjectCreateCommand( PlayfieldModule module )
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
            PlayfieldTileObjectCreateNotification n = notification as PlayfieldTileObjectCreateNotification;
            if ( n != null )
            {
                try
                {
                    // A missing definition is thrown inside the try block, so it also reaches the
                    // caller wrapped in PlayfieldModuleException.
                    if ( n.Definition == null )
                    {
                        throw new NullReferenceException( "Das Angebot ist leer." );
                    }

                    // Owner may be any object and is passed on without a check.
                    module.PlayfieldProxy.A( n.Definition, n.Owner );
                }
                catch ( Exception ex )
                {
                    throw new PlayfieldModuleException( "Die notwendigen Daten, um die Objekte zu erstellen, sind nicht ausreichend vorhanden." + ex.Message, ex );
                }
            }
        }

        #endregion

    }
}
