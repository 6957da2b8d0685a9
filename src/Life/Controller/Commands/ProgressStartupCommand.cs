/*
 * Starts the module's observer thread, which creates the observer runner on first use, and wraps
 * any failure in ProgressModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressStartupCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressStartupCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        this.module.Startup();
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.Wj() + ex.Message, ex);
      }
    }
  }
}
