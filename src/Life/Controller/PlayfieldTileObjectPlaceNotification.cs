using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectPlaceNotification wird an das PlayfieldModule geschickt.
    /// Platziert das TileObjectItem in die angegebene X-Z-Koordinate auf die angegebenen PlayfieldItem Referenz.
    /// </summary>
    public sealed class PlayfieldTileObjectPlaceNotification
        : CustomControllerNotification<PlayfieldTileObjectPlaceNotification>
    {
        #region Felder

        /// <summary>
        /// Die TileObjectItem Instanz.
        /// </summary>
        public TileObjectItem TileObjectItem;
        /// <summary>
        /// Die PlayfieldItem Referenz.
        /// </summary>
        public PlayfieldItem PlayfieldItem;
        /// <summary>
        /// Die x-Kooridinate.
        /// </summary>
        public int PositionTileX;
        /// <summary>
        /// Die z-Koordinate.
        /// </summary>
        public int PositionTileZ;
        /// <summary>
        /// Der Rotationswert.
        /// </summary>
        public byte Rotation;
        /// <summary>
        /// Gibt an, ob der Behaviour Tree auf das TileObject gesetzt werden soll.
        /// </summary>
        public bool SetBehaviour;

        #endregion
    }
}
