using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectSetViewStateNotification wird an das PlayfieldModule geschickt.
    /// Aendert den View Status fuer das angegebene TileObjectItem.
    /// </summary>
    public sealed class PlayfieldTileObjectSetViewStateNotification
        : CustomControllerNotification<PlayfieldTileObjectSetViewStateNotification>
    {
        #region Felder

        /// <summary>
        /// Die TileObjectItem Referenz.
        /// </summary>
        public TileObjectItem TileObjectItem;
        /// <summary>
        /// Der neue View State Wert.
        /// </summary>
        public TileObjectViewState ViewState;

        #endregion
    }
}
