/*
 * On the remote restore notification, shuts the module down without a forced save, then restores
 * Remote progress into Local. The shutdown comes first so that the observer thread stops and the
 * save, push, shutdown and restore commands are unregistered before the restore is queued.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressRestoreCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressRestoreCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        if (!(((INotification) notification).GetID() == ProgressRestoreRemoteNotification.ID))
          return;
        this.module.Shutdown(false);
        this.module.RestoreRemote(0L);
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.Wh() + ex.Message, ex);
      }
    }
  }
}
