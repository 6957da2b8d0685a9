/*
 * ForceSave defaults to true, so the forced push happens regardless of the score.
 */
using Common.Mvc;
namespace Life.Controller
{
  public sealed class ProgressSaveNotification : CustomControllerNotification<ProgressSaveNotification>
  {
    public bool ForceSave = true;
  }
}
