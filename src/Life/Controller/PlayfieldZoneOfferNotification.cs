using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldZoneOfferNotification wird an das PlayfieldModule geschickt.
    /// Erstellt ein Angebot fuer die PlayfieldZone welches man kaufen kann an der angegebenen PlayfieldItem Referenz.
    /// </summary>
    public sealed class PlayfieldZoneOfferNotification
        : CustomControllerNotification<PlayfieldZoneOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz, fuer die Validierung des Angebots.
        /// </summary>
        public OfferItem OfferItem;
        /// <summary>
        /// Die PlayfieldItem Referenz, fuer die eine Zone angeboten wird.
        /// </summary>
        public PlayfieldItem PlayfieldItem;

        #endregion

    }
}
