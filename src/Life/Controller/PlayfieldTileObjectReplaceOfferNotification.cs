using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectReplaceOfferNotification wird an das PlayfieldModule geschickt.
    /// Erstellt ein Angebot zum Ersetzen eines vorhandenen TileObjects auf das angegebene Spielfeld an ausgewaehlter X-Z-Achse.
    /// </summary>
    public sealed class PlayfieldTileObjectReplaceOfferNotification
        : CustomControllerNotification<PlayfieldTileObjectReplaceOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz fuer die Validierung.
        /// </summary>
        public OfferItem OfferItem;
        /// <summary>
        /// Die vorhandene TileObjectItem Instanz.
        /// </summary>
        public TileObjectItem ReplaceTileObjectItem;
        /// <summary>
        /// Die PlayfieldItem Referenz, auf dem das TileObjekt ausgetauscht werden soll.
        /// </summary>
        public PlayfieldItem PlayfieldItem;
        /// <summary>
        /// Gibt an, ob es sich um ein Upgrade oder Downgrade handelt.
        /// </summary>
        public bool IsDowngrade;

        #endregion

    }
}
