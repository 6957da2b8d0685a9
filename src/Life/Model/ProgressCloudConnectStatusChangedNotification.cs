/*
 * Carries a nullable status, so observers must handle true, false and null.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressCloudConnectStatusChangedNotification : CustomViewNotification<ProgressCloudConnectStatusChangedNotification>
  {
    public System.Nullable<bool> Status;
  }
}
