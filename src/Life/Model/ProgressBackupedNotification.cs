/*
 * Has no fields, so observers can tell it apart only by its type.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressBackupedNotification : CustomViewNotification<ProgressBackupedNotification>
  {
    public ProgressBackupedNotification()
    {
      return;
    }
  }
}
