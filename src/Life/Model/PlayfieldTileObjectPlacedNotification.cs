/*
 * Carries a placement as reported to PlayfieldProxy: the playfield, the placed and replaced tile
 * objects, the previous repository, and the previous tile X, tile Z and rotation, each of which
 * may be null.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldTileObjectPlacedNotification : CustomViewNotification<PlayfieldTileObjectPlacedNotification>
  {
    public PlayfieldItem PlayfieldItem;
    public TileObjectItem TileObjectItem;
    public TileObjectItem ReplacedTileObjectItem;
    public RepositoryItem PreviousRepositoryItem;
    public System.Nullable<int> PreviousPositionTileX;
    public System.Nullable<int> PreviousPositionTileZ;
    public System.Nullable<byte> PreviousRotation;
  }
}
