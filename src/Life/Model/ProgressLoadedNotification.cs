/*
 * Has no fields; observers receive nothing but its type.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressLoadedNotification : CustomViewNotification<ProgressLoadedNotification>
  {
    public ProgressLoadedNotification()
    {
    }
  }
}
