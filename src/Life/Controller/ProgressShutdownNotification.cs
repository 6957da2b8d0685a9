/*
 * ForceSave defaults to false, so shutdown skips the forced push unless it is set.
 */
using Common.Mvc;
namespace Life.Controller
{
  public sealed class ProgressShutdownNotification : CustomControllerNotification<ProgressShutdownNotification>
  {
    public bool ForceSave;
  }
}
