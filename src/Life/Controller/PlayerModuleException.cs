using System;
using System.Runtime.Serialization;

namespace Life.Controller
{
    /// <summary>
    /// Die Player Modul Exception ist fuer Exceptions, die waehrend der Ausfuehrung von Player Modulen entstehen.
    /// Die Exception muss vom Typ Serializable sein, da diese als Notification Data zwischen Modul und Command verschickt werden kann.
    /// </summary>
    [Serializable]
    public sealed class PlayerModuleException
        : Exception
    {

        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue PlayerModuleException.
        /// </summary>
        /// <param name="message">Die Fehlermeldung.</param>
        public PlayerModuleException( string message )
            : base( message )
        { }

        /// <summary>
        /// Initialisiert eine neue PlayerModuleException.
        /// </summary>
        /// <param name="message">Die Fehlermeldung.</param>
        /// <param name="innerException">Die innere Exception.</param>
        public PlayerModuleException( string message, Exception innerException )
            : base( message, innerException )
        { }

        /// <summary>
        /// Initialisiert eine neue PlayerModuleException.
        /// </summary>
        /// <param name="info">Die Informationen ueber die Serialisierung des Exception-Objekts.</param>
        /// <param name="context">Der Kontext fuer die Serialisierung.</param>
        private PlayerModuleException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        { }

        #endregion

    }
}
