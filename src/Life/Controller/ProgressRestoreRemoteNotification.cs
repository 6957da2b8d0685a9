/*
 * Carries no data; its ID triggers a module shutdown followed by a remote restore.
 */
using Common.Mvc;
namespace Life.Controller
{
  public sealed class ProgressRestoreRemoteNotification : CustomControllerNotification<ProgressRestoreRemoteNotification>
  {
  }
}
