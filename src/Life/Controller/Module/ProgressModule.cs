/*
 * Registers a ProgressProxy and the progress commands, and those commands call back into this
 * module's internal methods. Save requests go through a lazily created ProgressObserverRunner,
 * which accumulates a score and saves from its own thread once enough has built up. Load, fetch,
 * compare, backup and reset work goes through the object returned by ProgressProxy.c. Adopt sets
 * the runner's IsLoaded flag, which saves require, and Startup must run before threshold saves
 * happen.
 */
using System;
using Common.Mvc;
using Life.Controller;
using Life.Controller.Commands;
using Life.Model;
namespace Life.Controller.Module
{
  public sealed class ProgressModule : IModule, IDisposable
  {
    /// <summary>
    /// Pushed weights at or above this value skip the score and save synchronously at once.
    /// </summary>
    private const int ForcedWeight = 32768;
    private readonly IMvcHandler mvc;
    private readonly string playerProxyName;
    /// <summary>
    /// Created on first access through ObserverRunner and cleared by Dispose. It is volatile so
    /// that other threads see the assignment.
    /// </summary>
    private volatile ProgressObserverRunner observerRunner;
    private readonly object syncRoot = new object();

    /// <summary>
    /// One command instance is registered per notification ID, so ProgressSaveCommand,
    /// ProgressLoadCommand and ProgressBackupCommand each tell their notifications apart by ID
    /// inside Execute.
    /// </summary>
    public ProgressModule(IMvcHandler mvc, string playerProxyName, ProgressManager manager)
    {
      this.mvc = mvc;
      this.playerProxyName = playerProxyName;
      this.ProgressProxy = new ProgressProxy(manager);
      this.mvc.ModelHandler.RegisterModelProxy((IModelProxy) this.ProgressProxy);
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressSaveNotification>.ID, new ProgressSaveCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressSaveCloudNotification>.ID, new ProgressSaveCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressPushScoreNotification>.ID, new ProgressPushScoreCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressFetchNotification>.ID, new ProgressLoadCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressAdoptNotification>.ID, new ProgressLoadCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressBackupLocalNotification>.ID, new ProgressBackupCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressBackupSupportNotification>.ID, new ProgressBackupCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressBackupRemoteNotification>.ID, new ProgressBackupCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressStartupNotification>.ID, new ProgressStartupCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressShutdownNotification>.ID, new ProgressShutdownCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressResetNotification>.ID, new ProgressResetCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressRestoreRemoteNotification>.ID, new ProgressRestoreCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressRecheckCloudNotification>.ID, new ProgressRecheckCommand(this));
      this.mvc.GetController().RegisterCommand(CustomNotificationBase<ProgressFetchCompareNotification>.ID, new ProgressLoadCommand(this));
    }

    /// <summary>
    /// Looked up by name on every access rather than cached. The as cast yields null when the
    /// registered proxy is not a PlayerProxy, which CreateBackup, RestoreRemote and Reset check
    /// for.
    /// </summary>
    internal PlayerProxy PlayerProxy
    {
      get
      {
        return this.mvc.ModelHandler.RetrieveModelProxy(this.playerProxyName) as PlayerProxy;
      }
    }

    internal ProgressProxy ProgressProxy { get; private set; }

    internal int Score
    {
      get
      {
        return this.ObserverRunner.Score;
      }
    }

    private ProgressObserverRunner ObserverRunner
    {
      get
      {
        if (this.observerRunner == null)
          this.observerRunner = new ProgressObserverRunner(this.PlayerProxy, this.ProgressProxy);
        return this.observerRunner;
      }
      set
      {
        this.observerRunner = value;
      }
    }

    /// <summary>
    /// Unregisters all fourteen command IDs and the progress proxy, then stops the runner through
    /// the field, so disposing never creates a runner that was never used.
    /// </summary>
    public void Dispose()
    {
      this.mvc.GetController().RemoveCommand(new string[14]
      {
        CustomNotificationBase<ProgressSaveNotification>.ID,
        CustomNotificationBase<ProgressSaveCloudNotification>.ID,
        CustomNotificationBase<ProgressPushScoreNotification>.ID,
        CustomNotificationBase<ProgressFetchCompareNotification>.ID,
        CustomNotificationBase<ProgressFetchNotification>.ID,
        CustomNotificationBase<ProgressAdoptNotification>.ID,
        CustomNotificationBase<ProgressBackupLocalNotification>.ID,
        CustomNotificationBase<ProgressBackupSupportNotification>.ID,
        CustomNotificationBase<ProgressBackupRemoteNotification>.ID,
        CustomNotificationBase<ProgressStartupNotification>.ID,
        CustomNotificationBase<ProgressShutdownNotification>.ID,
        CustomNotificationBase<ProgressResetNotification>.ID,
        CustomNotificationBase<ProgressRestoreRemoteNotification>.ID,
        CustomNotificationBase<ProgressRecheckCloudNotification>.ID
      });
      this.mvc.ModelHandler.RemoveModelProxy<ProgressProxy>();
      if (this.observerRunner == null)
        return;
      this.observerRunner.Shutdown();
      this.observerRunner = null;
    }

    internal void Startup()
    {
      this.ObserverRunner.Start();
    }

    /// <summary>
    /// Only four commands are removed here, so the fetch, adopt, backup, reset, recheck, startup,
    /// fetch-compare and cloud save commands stay dispatchable until Dispose.
    /// </summary>
    internal void Shutdown(bool forceSave)
    {
      if (forceSave)
        this.PushScore(ProgressScoreWeight.Forced);
      this.ObserverRunner.Shutdown();
      this.mvc.GetController().RemoveCommand(new string[4]
      {
        CustomNotificationBase<ProgressSaveNotification>.ID,
        CustomNotificationBase<ProgressPushScoreNotification>.ID,
        CustomNotificationBase<ProgressShutdownNotification>.ID,
        CustomNotificationBase<ProgressRestoreRemoteNotification>.ID
      });
    }

    /// <summary>
    /// Warnings are joined into one logged message and treated as success. Any other non-OK status
    /// reports false with the exception from Peek and leaves IsLoaded unset. The callback runs
    /// inside the lock and before IsLoaded becomes true, so a save it requests is refused.
    /// </summary>
    internal void Adopt(Action<bool, Exception> callback)
    {
      if (callback == null)
        throw new ArgumentNullException(za.bhw.qY());
      lock (this.syncRoot)
      {
        ProgressResult progressResult = this.ProgressProxy.c().Load(this.PlayerProxy.A());
        if (progressResult.Status == ProgressResult.ErrorStatus.Warnings)
          Log.Error(za.bhw.qy(), za.bhw.qZ(), new object[1]
          {
            string.Join(za.bhw.P(), Common.Linq.Enumerable.ToArray<string>(Common.Linq.Enumerable.Select<Exception, string>(progressResult.Exceptions, (Func<Exception, string>) (error => error.Message))))
          });
        else if (progressResult.Status != ProgressResult.ErrorStatus.OK)
        {
          callback(false, progressResult.Exceptions.Peek());
          return;
        }
        callback(true, null);
        this.ObserverRunner.IsLoaded = true;
      }
    }

    internal void Fetch(Action<bool> callback)
    {
      if (callback == null)
        throw new ArgumentNullException(za.bhw.qY());
      lock (this.syncRoot)
        this.ProgressProxy.c().Initialize(this.PlayerProxy.A(), new Action(() => callback(this.ProgressProxy.c().IsInitialized)));
    }

    /// <summary>
    /// Adapts the three-argument compare callback to the caller's two-argument one by dropping the
    /// compared source.
    /// </summary>
    internal void FetchCompare(Action<bool, ProgressMeta> callback, ProgressSource source)
    {
      if (callback == null)
        throw new ArgumentNullException(za.bhw.qY());
      lock (this.syncRoot)
        this.ProgressProxy.c().Compare(new Action<bool, ProgressMeta, ProgressSource>((isValid, meta, comparedSource) => callback(isValid, meta)), source);
    }

    /// <summary>
    /// Unlike FetchCompare, the result goes to OnCompared, which acts only on a valid result.
    /// </summary>
    internal void Recheck(ProgressSource source)
    {
      lock (this.syncRoot)
        this.ProgressProxy.c().Compare(new Action<bool, ProgressMeta, ProgressSource>(this.OnCompared), source);
    }

    /// <summary>
    /// Example: a weight of 20000 adds to the score, and the next check on the runner thread finds
    /// it at or above 16384, saves and clears it. A weight of 32768 saves right here. The check is
    /// requested only after IsLoaded is set, though the score still accumulates before that.
    /// </summary>
    internal void PushScore(ProgressScoreWeight weight)
    {
      lock (this.syncRoot)
      {
        if ((int) weight >= ForcedWeight)
          this.ObserverRunner.SaveNow();
        else
          this.ObserverRunner.AddScore(weight);
      }
      if (!this.ObserverRunner.IsLoaded)
        return;
      this.ObserverRunner.RequestScoreCheck();
    }

    internal void Save(ProgressSource source, bool silent = false)
    {
      lock (this.syncRoot)
        this.ObserverRunner.SaveAsync(source, silent);
    }

    /// <summary>
    /// Returns when no PlayerProxy is registered and swallows every exception, so callers get no
    /// error from here.
    /// </summary>
    internal void CreateBackup(ProgressSource source)
    {
      try
      {
        if (this.PlayerProxy == null)
          return;
        this.ProgressProxy.c().CleanJunk(source);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Restores Remote into Local through the runner, which queues the work on the thread pool.
    /// Exceptions thrown while queuing are swallowed.
    /// </summary>
    internal void RestoreRemote(long time)
    {
      try
      {
        if (this.PlayerProxy == null)
          return;
        this.ObserverRunner.Restore(ProgressSource.Remote, ProgressSource.Local);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Flushes the given source when a PlayerProxy is registered, swallowing any exception.
    /// </summary>
    internal void Reset(ProgressSource source)
    {
      try
      {
        if (this.PlayerProxy == null)
          return;
        this.ProgressProxy.c().FlushProgress(source);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// A valid comparison is passed to ProgressProxy.A as Conflicted with its source and meta; an
    /// invalid one changes nothing.
    /// </summary>
    private void OnCompared(bool isValid, ProgressMeta meta, ProgressSource source)
    {
      if (!isValid)
        return;
      this.ProgressProxy.A(ProgressStatus.Conflicted, source, meta);
    }
  }
}
