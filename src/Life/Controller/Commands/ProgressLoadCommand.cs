/*
 * Dispatches the adopt, fetch and fetch-compare notifications to the progress module and passes
 * each notification's callback through. Adopt is bracketed: PlayerProxy.B runs before Adopt, and
 * PlayerProxy.c runs in the catch here if Adopt throws, or in OnAdopted's finally once the adopt
 * callback fires. Failures are wrapped in ProgressModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class ProgressLoadCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.ProgressModule module;

    public ProgressLoadCommand(Life.Controller.Module.ProgressModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        if (((INotification) notification).GetID() == ProgressAdoptNotification.ID)
        {
          this.module.PlayerProxy.B();
          ProgressAdoptNotification notification1 = notification as ProgressAdoptNotification;
          // The combined delegate runs the caller's callback first and OnAdopted second, with the
          // same arguments. Combining with a null caller callback leaves only OnAdopted.
          this.module.Adopt(notification1.Callback + new Action<bool, Exception>(this.OnAdopted));
        }
        else if (((INotification) notification).GetID() == ProgressFetchNotification.ID)
        {
          ProgressFetchNotification notification1 = notification as ProgressFetchNotification;
          this.module.Fetch(notification1.Callback);
        }
        else
        {
          if (!(((INotification) notification).GetID() == ProgressFetchCompareNotification.ID))
            return;
          ProgressFetchCompareNotification notification1 = notification as ProgressFetchCompareNotification;
          this.module.FetchCompare(notification1.Callback, notification1.Source);
        }
      }
      catch (Exception ex)
      {
        if (((INotification) notification).GetID() == ProgressAdoptNotification.ID)
          this.module.PlayerProxy.c();
        throw new ProgressModuleException(za.bhw.WF() + ex.Message, ex);
      }
    }

    /// <summary>
    /// On success it calls PlayerProxy.D and e, then ProgressProxy.D. On failure it rethrows the
    /// given error so that it gets wrapped like any other.
    /// </summary>
    private void OnAdopted(bool success, Exception error)
    {
      try
      {
        if (success)
        {
          this.module.PlayerProxy.D();
          this.module.PlayerProxy.e();
          this.module.ProgressProxy.D();
        }
        else
        {
          throw error;
        }
      }
      catch (Exception ex)
      {
        throw new ProgressModuleException(za.bhw.Wf() + ex.Message, ex);
      }
      finally
      {
        this.module.PlayerProxy.c();
      }
    }
  }
}
