/*
 * Shuts the progress module down, pushing the forced weight first when the notification's
 * ForceSave is set. Errors are rethrown as ProgressModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressShutdownCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressShutdownCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        this.module.Shutdown((notification as ProgressShutdownNotification).ForceSave);
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.WJ() + ex.Message, ex);
      }
    }
  }
}
