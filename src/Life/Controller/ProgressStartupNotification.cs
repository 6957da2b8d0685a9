/*
 * Carries no data; its ID starts the progress observer thread.
 */
using Common.Mvc;
namespace Life.Controller
{
  public sealed class ProgressStartupNotification : CustomControllerNotification<ProgressStartupNotification>
  {
  }
}
