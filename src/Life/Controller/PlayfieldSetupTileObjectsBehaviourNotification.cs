using Common.Mvc;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldSetupTileObjectsBehaviourNotification wird an das PlayfieldModule geschickt.
    /// Erstellt das Verhalten der Objekte in der TileObjectFocus Liste einmalig.
    /// </summary>
    public sealed class PlayfieldSetupTileObjectsBehaviourNotification
        : CustomControllerNotification<PlayfieldSetupTileObjectsBehaviourNotification>
    {
    }
}
