using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldHarvestBuildingExecuteProduceOfferNotification wird an das PlayfieldModule geschickt.
    /// Fuehrt das Angebot fuer die Produktion anhand der angegeben OfferItems aus.
    /// </summary>
    public sealed class PlayfieldHarvestBuildingExecuteProduceOfferNotification
        : CustomControllerNotification<PlayfieldHarvestBuildingExecuteProduceOfferNotification>
    {

        #region Felder

        /// <summary>
        /// Die OfferItem Referenz, wird zur Validierung genutzt.
        /// </summary>
        public OfferItem OfferItem;

        /// <summary>
        /// Die HarvestBuildingItem Referenz, fuer die eine Produktion angeboten wird.
        /// </summary>
        public HarvestBuildingItem OfferHarvestBuildingItem;
        
        /// <summary>
        /// Die HarvestBuildingItem Referenz, die ein OfferHarvestBuilding besitzt.
        /// </summary>
        public HarvestBuildingItem ParentHarvestBuildingItem;

        #endregion

    }
}
