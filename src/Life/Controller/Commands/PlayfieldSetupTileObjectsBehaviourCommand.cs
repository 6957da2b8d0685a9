using System;

using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldSetupTileObjectsBehaviourCommand ist fuer die Verarbeitung der Playfield Notifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldSetupTileObjectsBehaviourCommand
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
        /// Initialisiert einen neuen PlayfieldSetupTileObjectsBehaviourCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldSetupTileObjectsBehaviourCommand( PlayfieldModule module )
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
            // The notification carries no data, so its content is never read; any notification
            // that reaches this command starts the setup.
            try
            {
                //Setze die Action States aller Tile Objects (in Form von Verhaltensbaeumen) auf das entsprechende Spielfeld
                module.RegenerateHarvestBuilding();
            }
            catch ( Exception e )
            {
                // Errors from the behaviour setup are wrapped so callers see only
                // PlayfieldModuleException, with the cause as the inner exception.
                throw new PlayfieldModuleException( "Das Verhaltensverhalten der Spielfeldobjekte konnte nicht erzeugt werden." + e.Message, e );
            }
        }

        #endregion

    }
}
