/*
 * Carries no data; its ID alone triggers a comparison against Cloud.
 */
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressRecheckCloudNotification : CustomControllerNotification<ProgressRecheckCloudNotification>
  {
  }
}
