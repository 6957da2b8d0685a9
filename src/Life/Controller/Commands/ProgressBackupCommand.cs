/*
 * Routes the three backup notifications to the progress module: the local one calls CreateBackup
 * with Local, the support one calls CreateBackup with Remote, and the remote one calls Save with
 * Remote and the notification's Silent flag. Any exception is rethrown as a
 * ProgressModuleException whose message is a prefix followed by the inner message.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressBackupCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressBackupCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        if (((INotification) notification).GetID() == ProgressBackupLocalNotification.ID)
        {
          this.module.CreateBackup(ProgressSource.Local);
        }
        else if (((INotification) notification).GetID() == ProgressBackupSupportNotification.ID)
        {
          this.module.CreateBackup(ProgressSource.Remote);
        }
        else
        {
          // Any other ID returns here without work, so the cast below only runs for a remote
          // backup notification.
          if (!(((INotification) notification).GetID() == ProgressBackupRemoteNotification.ID))
            return;
          ProgressBackupRemoteNotification remoteNotification = notification as ProgressBackupRemoteNotification;
          this.module.Save(ProgressSource.Remote, remoteNotification.Silent);
        }
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.We() + ex.Message, ex);
      }
    }
  }
}
