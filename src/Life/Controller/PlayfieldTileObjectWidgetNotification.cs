using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectBookWidgetNotification wird an das PlayfieldModule geschickt.
    /// Erstellt ein Angebot zum Fuegen eines Widgets zu einem vorhandenen TileObjectItem.
    /// </summary>
    public sealed class PlayfieldTileObjectBookWidgetNotification
        : CustomControllerNotification<PlayfieldTileObjectBookWidgetNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz fuer die Validierung.
        /// </summary>
        public OfferItem OfferItem;
        /// <summary>
        /// Die vorhandene TileObjectItem Referenz.
        /// </summary>
        public TileObjectItem Owner;

        #endregion

    }

    /// <summary>
    /// Die PlayfieldTileObjectRemoveWidgetNotification wird an das PlayfieldModule geschickt.
    /// Erstellt ein Angebot zum Entfernen eines Widgets aus einem vorhandenen TileObjectItem.
    /// </summary>
    public sealed class PlayfieldTileObjectRemoveWidgetNotification
        : CustomControllerNotification<PlayfieldTileObjectRemoveWidgetNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz fuer die Validierung.
        /// </summary>
        public OfferItem OfferItem;
        /// <summary>
        /// Die vorhandene TileObjectItem Referenz.
        /// </summary>
        public TileObjectItem Owner;
        /// <summary>
        /// Die zu entfernende WidgetItem Referenz.
        /// </summary>
        public WidgetItem WidgetItem;

        #endregion

    }
}
