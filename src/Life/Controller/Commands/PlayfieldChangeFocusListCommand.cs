/*
 * Applies a focus-list change to the playfield by casting the notification to
 * PlayfieldChangeFocusListNotification and picking a call on the module's PlayfieldProxy according
 * to its Change mode. Notifications of any other type are ignored, and any exception from the
 * proxy is rethrown as a PlayfieldModuleException.
 */
using System;

using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
    /// <summary>
    /// Der PlayfieldChangeFocusListCommand ist fuer die Verarbeitung der PlayfieldNotifications verantwortlich.
    /// </summary>
    internal sealed class PlayfieldChangeFocusListCommand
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
        /// Initialisiert einen neuen PlayfieldChangeFocusListCommand.
        /// </summary>
        /// <param name="module">Das PlayfieldModule</param>
        public PlayfieldChangeFocusListCommand( PlayfieldModule module )
        {
            // The module is not checked for null here; a null module only surfaces in Execute,
            // inside the try, and is then wrapped like any other failure.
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
            PlayfieldChangeFocusListNotification n = notification as PlayfieldChangeFocusListNotification;
            // A notification of another type makes n null, so the command does nothing and raises
            // no error.
            if ( n != null )
            {
                try
                {
                    // A Change value outside the four named cases matches no branch and leaves the
                    // focus list unchanged.
                    switch ( n.Change )
                    {
                        case PlayfieldChangeFocusListNotification.ChangeMode.Set:
                            // Set and Add differ here only in the static type given to A: this
                            // cast versus the raw array, so dropping the cast can change which
                            // overload the compiler binds.
                            module.PlayfieldProxy.A( (System.Collections.Generic.IEnumerable<Life.Model.RootItem>) n.Items );
                            break;

                        case PlayfieldChangeFocusListNotification.ChangeMode.Add:
                            module.PlayfieldProxy.A( n.Items );
                            break;

                        case PlayfieldChangeFocusListNotification.ChangeMode.Remove:
                            module.PlayfieldProxy.a( n.Items );
                            break;

                        case PlayfieldChangeFocusListNotification.ChangeMode.Clear:
                            // Clear does not read Items, so Items may be null for this mode.
                            module.PlayfieldProxy.d();
                            break;
                    }
                }
                catch ( Exception ex )
                {
                    // The inner message is appended straight after the fixed text with no
                    // separator, and the original exception is kept as the inner exception.
                    throw new PlayfieldModuleException( "Der Inhalt der Focus Liste des Spielfeldes konnte nicht verändert werden." + ex.Message, ex );
                }
            }
        }

        #endregion

    }
}
