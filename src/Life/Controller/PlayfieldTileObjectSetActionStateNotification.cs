using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldTileObjectSetActionStateNotification wird an das PlayfieldModule geschickt.
    /// Aendert den Behaviour Status fuer das angegebene TileObjectItem.
    /// </summary>
    public sealed class PlayfieldTileObjectSetActionStateNotification
        : CustomControllerNotification<PlayfieldTileObjectSetActionStateNotification>
    {
        #region Felder

        /// <summary>
        /// Die TileObjectItem Instanz, dessen Action State veraendert werden soll.
        /// </summary>
        public TileObjectItem TileObjectItem;
        /// <summary>
        /// Der neue Action State.
        /// </summary>
        public TileObjectActionState ActionState;

        #endregion
    }
}
