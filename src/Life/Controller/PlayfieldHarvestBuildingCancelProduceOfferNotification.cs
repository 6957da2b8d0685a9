using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldHarvestBuildingCancelProduceOfferNotification wird an das PlayfieldModule geschickt.
    /// Fuehrt das abbrechen des Angebots fuer eine Produktion anhand der angegeben OfferItems aus.
    /// </summary>
    public sealed class PlayfieldHarvestBuildingCancelProduceOfferNotification
        : CustomControllerNotification<PlayfieldHarvestBuildingCancelProduceOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die HarvestBuildingItem Referenz, fuer die die Produktion abgebrochen werden soll.
        /// </summary>
        public HarvestBuildingItem OfferHarvestBuildingItem;

        #endregion

    }
}
