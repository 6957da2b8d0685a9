/*
 * ForceSave defaults to true, making the cloud save skip the score check.
 */
using Common.Mvc;
namespace Life.Controller
{
  public sealed class ProgressSaveCloudNotification : CustomControllerNotification<ProgressSaveCloudNotification>
  {
    public bool ForceSave = true;
  }
}
