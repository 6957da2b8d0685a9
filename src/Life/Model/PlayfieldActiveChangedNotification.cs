/*
 * Has no fields; PlayfieldProxy sends it when the active playfield changes, and observers read the
 * new playfield from the proxy.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldActiveChangedNotification : CustomViewNotification<PlayfieldActiveChangedNotification>
  {
    public PlayfieldActiveChangedNotification()
    {
      return;
    }
  }
}
