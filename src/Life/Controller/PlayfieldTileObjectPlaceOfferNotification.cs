using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectPlaceOfferNotification wird an das PlayfieldModule geschickt.
    /// Erstellt ein Angebot zur Platzierung eines neuen TileObjects auf das angegebene Spielfeld an ausgewaehlter X-Z-Achse.
    /// </summary>
    public sealed class PlayfieldTileObjectPlaceOfferNotification
        : CustomControllerNotification<PlayfieldTileObjectPlaceOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz fuer die Validierung.
        /// </summary>
        public OfferItem OfferItem;
        /// <summary>
        /// Die PlayfieldItem Referenz.
        /// </summary>
        public PlayfieldItem PlayfieldItem;
        /// <summary>
        /// Die x-Koordinate auf dem TileFeld.
        /// </summary>
        public int PositionTileX;
        /// <summary>
        /// Die z-Koordinate auf dem TileFeld.
        /// </summary>
        public int PositionTileZ;
        /// <summary>
        /// Der Rotationswert.
        /// </summary>
        public byte Rotation;

        #endregion

    }
}
