/*
 * Acts only on the cloud recheck notification and ignores every other ID. It asks the module to
 * compare progress against the Cloud source, and wraps any failure in starting that comparison in
 * ProgressModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressRecheckCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressRecheckCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      if (!(((INotification) notification).GetID() == ProgressRecheckCloudNotification.ID))
        return;
      try
      {
        this.module.Recheck(ProgressSource.Cloud);
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.Wg() + ex.Message, ex);
      }
    }
  }
}
