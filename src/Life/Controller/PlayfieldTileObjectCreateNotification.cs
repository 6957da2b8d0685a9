using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectCreateNotification wird an das PlayfieldModule geschickt.
    /// Erzeugt eine TileObjectItem Instanz anhand der angegebenen TileObjectDefinition.
    /// </summary>
    public sealed class PlayfieldTileObjectCreateNotification
        : CustomControllerNotification<PlayfieldTileObjectCreateNotification>
    {
        #region Felder

        /// <summary>
        /// Der Owner, der die Instanz referenziert.
        /// </summary>
        public object Owner;
        /// <summary>
        /// Die TileObjectDefinition Referenz.
        /// Wird an das entsprechende Command weitergeleitet.
        /// </summary>
        public TileObjectDefinition Definition;
        
        #endregion

    }
}
