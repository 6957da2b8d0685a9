/*
 * Three backup notification types that carry nothing beyond their generic base, except the remote
 * one, which also carries a Silent flag.
 */
using Common.Mvc;

namespace Life.Controller
{
  #region Backup

  public sealed class ProgressBackupLocalNotification : CustomControllerNotification<ProgressBackupLocalNotification>
  {
  }

  public sealed class ProgressBackupSupportNotification : CustomControllerNotification<ProgressBackupSupportNotification>
  {
  }

  public sealed class ProgressBackupRemoteNotification : CustomControllerNotification<ProgressBackupRemoteNotification>
  {
    public bool Silent;
  }
  #endregion
}
