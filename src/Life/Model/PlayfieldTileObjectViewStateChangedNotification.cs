/*
 * Carries a tile object with both its new and its previous view state, so observers need not read
 * the tile object to learn the change.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldTileObjectViewStateChangedNotification : CustomViewNotification<PlayfieldTileObjectViewStateChangedNotification>
  {
    public TileObjectItem TileObjectItem;
    public TileObjectViewState ViewState;
    public TileObjectViewState PreviousViewState;
  }
}
