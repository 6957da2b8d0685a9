using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldChangeActiveNotification wird an das PlayfieldModule geschickt.
    /// Die angegebene PlayfieldItem Instanz wird auf aktiv gesetzt. 
    /// </summary>
    public sealed class PlayfieldChangeActiveNotification
        : CustomControllerNotification<PlayfieldChangeActiveNotification>
    {
        #region Felder

        /// <summary>
        /// Das PlayfieldItem, welches auf active gesetzt werden soll. 
        /// </summary>
        public PlayfieldItem Item;

        #endregion
    }
}
