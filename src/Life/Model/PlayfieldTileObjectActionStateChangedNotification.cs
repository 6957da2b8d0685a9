/*
 * Carries a tile object and the action state it had before PlayfieldProxy changed it.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldTileObjectActionStateChangedNotification : CustomViewNotification<PlayfieldTileObjectActionStateChangedNotification>
  {
    public TileObjectItem TileObjectItem;
    public TileObjectActionState PreviousActionState;
  }
}
