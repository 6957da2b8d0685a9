/*
 * Carries a single ProgressStatus value for the restore status.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressRestoreStatusChangedNotification : CustomViewNotification<ProgressRestoreStatusChangedNotification>
  {
    public ProgressStatus RestoreStatus;
  }
}
