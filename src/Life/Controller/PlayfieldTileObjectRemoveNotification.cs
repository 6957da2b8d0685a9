using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectRemoveNotification wird an das PlayfieldModule geschickt.
    /// Entfernt ein TileObjectItem vom Spielfeld, in dem die Instanz in der TileObject Liste identifiziert und gefunden werden kann.
    /// </summary>
    public sealed class PlayfieldTileObjectRemoveNotification
        : CustomControllerNotification<PlayfieldTileObjectRemoveNotification>
    {
        #region Felder

        /// <summary>
        /// Das TileObjectItem, welches entfernt werden soll.
        /// </summary>
        public TileObjectItem TileObjectItem;
        
        #endregion

    }
}
