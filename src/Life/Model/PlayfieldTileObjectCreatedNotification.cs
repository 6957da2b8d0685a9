/*
 * Carries the tile object obtained for a definition and the owner passed to PlayfieldProxy.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldTileObjectCreatedNotification : CustomViewNotification<PlayfieldTileObjectCreatedNotification>
  {
    public TileObjectItem TileObjectItem;
    public object Owner;
  }
}
