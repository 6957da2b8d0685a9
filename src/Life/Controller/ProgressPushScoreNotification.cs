/*
 * Carries the weight that ProgressModule.PushScore accumulates or saves on immediately.
 */
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressPushScoreNotification : CustomControllerNotification<ProgressPushScoreNotification>
  {
    public ProgressScoreWeight Weight;
  }
}
