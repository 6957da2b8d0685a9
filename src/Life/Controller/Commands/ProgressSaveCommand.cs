/*
 * Handles both save notifications and acts only when ForceSave is set or the module's accumulated
 * score is above zero. A plain save notification pushes the forced weight. Any other notification
 * is treated as a cloud save and starts a non-silent asynchronous save to the Cloud source.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressSaveCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressSaveCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      if (CustomNotificationBase<ProgressSaveNotification>.ID == ((INotification) notification).GetID())
      {
        ProgressSaveNotification notification1 = notification as ProgressSaveNotification;
        // ForceSave defaults to true, so only senders that clear it depend on the score check; for
        // example, ForceSave false with Score 0 does nothing.
        if (notification1.ForceSave || 0 < this.module.Score)
        {
          try
          {
            this.module.PushScore(ProgressScoreWeight.Forced);
          }
          catch (Exception ex)
          {
            throw new ProgressModuleException(za.bhw.WI() + ex.Message, ex);
          }
        }
      }
      else
      {
        ProgressSaveCloudNotification notification1 = notification as ProgressSaveCloudNotification;
        if (!notification1.ForceSave && 0 >= this.module.Score)
          return;
        try
        {
          this.module.Save(ProgressSource.Cloud, false);
        }
        catch (Exception ex)
        {
          throw new ProgressModuleException(za.bhw.Wi() + ex.Message, ex);
        }
      }
    }
  }
}
