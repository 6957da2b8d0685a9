/*
 * Has no fields; observers tell it apart only by its type.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressRestoredNotification : CustomViewNotification<ProgressRestoredNotification>
  {
    public ProgressRestoredNotification()
    {
    }
  }
}
