/*
 * Forwards the notification's weight to ProgressModule.PushScore, which either adds it to the
 * accumulated score or, at the forced weight, saves immediately. Errors come back as
 * ProgressModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressPushScoreCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressPushScoreCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        ProgressPushScoreNotification notification1 = notification as ProgressPushScoreNotification;
        this.module.PushScore(notification1.Weight);
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.WG() + ex.Message, ex);
      }
    }
  }
}
