/*
 * Carries the source whose progress ProgressModule.Reset flushes.
 */
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressResetNotification : CustomControllerNotification<ProgressResetNotification>
  {
    public ProgressSource Source;
  }
}
