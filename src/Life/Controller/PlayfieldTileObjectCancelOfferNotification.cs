using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectCancelOfferNotification wird an das PlayfieldModule geschickt.
    /// Bricht das Angebot ueber die angegebenen TileObjectItem ab.
    /// </summary>
    public sealed class PlayfieldTileObjectCancelOfferNotification
        : CustomControllerNotification<PlayfieldTileObjectCancelOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die TileObjectItem Referenz, fuer die ein Angebot vorhanden ist.
        /// </summary>
        public TileObjectItem TileObjectItem;

        #endregion

    }
}
