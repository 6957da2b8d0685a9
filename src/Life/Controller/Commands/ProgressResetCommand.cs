/*
 * Passes the notification's source to ProgressModule.Reset and wraps any exception in
 * ProgressModuleException. Reset itself swallows flush failures and does nothing when no player
 * proxy is registered.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressResetCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressResetCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        ProgressResetNotification notification1 = notification as ProgressResetNotification;
        this.module.Reset(notification1.Source);
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.WH() + ex.Message, ex);
      }
    }
  }
}
