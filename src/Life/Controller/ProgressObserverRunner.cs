/*
 * Batches progress saves. Pushed weights accumulate in Score, and a dedicated foreground thread,
 * woken by RequestScoreCheck, starts an asynchronous local save and clears Score whenever it
 * reaches the threshold. Saves are refused until IsLoaded is set. Saves and restores do their
 * preparation between PlayerProxy.B and c, then finish on the thread pool. Shutdown is what lets
 * the thread end.
 */
using System;
using System.Threading;
using Life.Model;
using Life.Model.Progress;
namespace Life.Controller
{
  internal sealed class ProgressObserverRunner
  {
    private const int ScoreTreshhold = 16384;
    internal volatile bool IsLoaded;
    private readonly PlayerProxy playerProxy;
    private readonly ProgressProxy progressProxy;
    private Thread thread;
    /// <summary>
    /// Counts pending check requests. The thread swaps it to zero before checking, so several
    /// requests between wake-ups cause one check.
    /// </summary>
    private int tickScoreCheck;
    /// <summary>
    /// Nonzero once Shutdown has run; Start sets it back to zero.
    /// </summary>
    private volatile int shuttingDown;
    private volatile bool errorLogged;
    /// <summary>
    /// Auto-reset, so each Set releases one wait, and a Set made while the thread is busy is
    /// consumed by its next WaitOne.
    /// </summary>
    private readonly EventWaitHandle executeLocker = new AutoResetEvent(false);
    private readonly object syncRootScore = new object();

    public ProgressObserverRunner(PlayerProxy playerProxy, ProgressProxy progressProxy)
    {
      this.playerProxy = playerProxy;
      this.progressProxy = progressProxy;
    }

    internal int Score { get; private set; }

    internal void Start()
    {
      this.shuttingDown = 0;
      this.thread = new Thread(new ThreadStart(this.Run));
      this.thread.Name = za.bhw.ey();
      this.thread.Priority = ThreadPriority.BelowNormal;
      // A foreground thread keeps the process alive until Run returns, which takes a Shutdown.
      this.thread.IsBackground = false;
      this.thread.Start();
    }

    /// <summary>
    /// Setting the event after the flag wakes the thread so it leaves its loop. The score is
    /// checked here but not cleared.
    /// </summary>
    internal void Shutdown()
    {
      if (this.shuttingDown != 0)
        return;
      Interlocked.Increment(ref this.shuttingDown);
      this.executeLocker.Set();
      if (!this.IsScoreThresholdReached())
        return;
      this.SaveAsync(ProgressSource.Local, false);
    }

    internal void RequestScoreCheck()
    {
      Interlocked.Increment(ref this.tickScoreCheck);
      this.executeLocker.Set();
    }

    private void Run()
    {
      try
      {
        while (this.shuttingDown == 0)
        {
          this.executeLocker.WaitOne();
          if (this.tickScoreCheck != 0)
          {
            Interlocked.Exchange(ref this.tickScoreCheck, 0);
            if (this.ConsumeScoreThreshold())
              this.SaveAsync(ProgressSource.Local, false);
          }
        }
      }
      catch (ThreadAbortException)
      {
      }
      catch (Exception ex)
      {
        Log.Fatal(za.bhw.eZ(), ex);
      }
    }

    /// <summary>
    /// On overflow Score becomes 32769, which is above the threshold, so the next check saves. For
    /// example, 2147483000 plus 1000 overflows and yields 32769.
    /// </summary>
    internal void AddScore(ProgressScoreWeight weight)
    {
      lock (this.syncRootScore)
      {
        try
        {
          this.Score = checked (this.Score + (int) weight);
        }
        catch (OverflowException)
        {
          this.Score = 32769;
        }
      }
    }

    /// <summary>
    /// The score is cleared before saving, so weights pushed during the save count toward the next
    /// one.
    /// </summary>
    internal void SaveNow()
    {
      lock (this.syncRootScore)
        this.Score = 0;
      this.SaveSync(ProgressSource.Local, false);
    }

    private bool ConsumeScoreThreshold()
    {
      lock (this.syncRootScore)
      {
        bool reached = this.Score >= ScoreTreshhold;
        if (reached)
          this.Score = 0;
        return reached;
      }
    }

    private bool IsScoreThresholdReached()
    {
      lock (this.syncRootScore)
        return this.Score >= ScoreTreshhold;
    }

    /// <summary>
    /// Both save paths log the not-loaded error only once per runner, because errorLogged is never
    /// cleared. A silent save skips OnSaveResult, but the finally still calls c.
    /// </summary>
    internal void SaveSync(ProgressSource source, bool silent)
    {
      if (this.playerProxy == null)
        return;
      if (!this.IsLoaded)
      {
        if (this.errorLogged)
          return;
        Log.Error(za.bhw.ez(), za.bhw.FA(), new object[0]);
        this.errorLogged = true;
      }
      else
      {
        try
        {
          this.playerProxy.B();
          ProgressResult progressResult = this.progressProxy.c().Save(source, this.playerProxy.A(), silent);
          if (silent)
            return;
          this.OnSaveResult(progressResult);
        }
        finally
        {
          this.playerProxy.c();
        }
      }
    }

    /// <summary>
    /// PrepareSave runs on the calling thread, and c runs right after queuing, before the job
    /// executes. A non-silent save passes Pending first, and passes Failed before rethrowing if
    /// preparing or queuing throws.
    /// </summary>
    internal void SaveAsync(ProgressSource source, bool silent)
    {
      if (this.playerProxy == null)
        return;
      if (!this.IsLoaded)
      {
        if (this.errorLogged)
          return;
        Log.Error(za.bhw.ez(), za.bhw.FA(), new object[0]);
        this.errorLogged = true;
      }
      else
      {
        try
        {
          this.playerProxy.B();
          if (!silent)
            this.progressProxy.A(ProgressStatus.Pending, source, null);
          ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunSaveJob), this.progressProxy.c().PrepareSave(source, this.playerProxy.A(), new Action<ProgressResult>(this.OnSaveResult), silent));
        }
        catch
        {
          if (!silent)
            this.progressProxy.A(ProgressStatus.Failed, source, null);
          throw;
        }
        finally
        {
          this.playerProxy.c();
        }
      }
    }

    /// <summary>
    /// If the job state's C returns true, the job stops after saving. Otherwise Completed is passed
    /// with the value from a, and the result goes to whatever c returns, when that is not null.
    /// </summary>
    private void RunSaveJob(object state)
    {
      SaveJobState saveJobState = state as SaveJobState;
      ProgressResult progressResult = this.progressProxy.c().Save(saveJobState);
      if (saveJobState.C())
        return;
      this.progressProxy.A(ProgressStatus.Completed, saveJobState.a(), null);
      if (saveJobState.c() == null)
        return;
      saveJobState.c().Invoke(progressResult);
    }

    private void OnSaveResult(ProgressResult progressResult)
    {
      if (progressResult.Status == ProgressResult.ErrorStatus.OK)
        this.progressProxy.A(progressResult, null);
      else
        this.progressProxy.A(progressResult, progressResult.Exceptions.Peek());
    }

    /// <summary>
    /// Unlike the saves, this does not check IsLoaded. If preparing or queuing throws, it passes
    /// Failed and rethrows.
    /// </summary>
    internal void Restore(ProgressSource source, ProgressSource target)
    {
      if (this.playerProxy == null)
        return;
      try
      {
        this.playerProxy.B();
        this.progressProxy.A(ProgressStatus.Pending);
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunRestoreJob), this.progressProxy.c().Prepare(source, target));
      }
      catch
      {
        this.progressProxy.A(ProgressStatus.Failed);
        throw;
      }
      finally
      {
        this.playerProxy.c();
      }
    }

    /// <summary>
    /// A Failure status throws the exception from Peek on the pool thread. Any other status,
    /// Warnings included, passes Completed and then calls ProgressProxy.d.
    /// </summary>
    private void RunRestoreJob(object state)
    {
      RestoreJobState restoreJobState = state as RestoreJobState;
      ProgressResult progressResult = this.progressProxy.c().Restore(restoreJobState.A(), restoreJobState.a(), new string[0]);
      if (progressResult.Status == ProgressResult.ErrorStatus.Failure)
        throw progressResult.Exceptions.Peek();
      this.progressProxy.A(ProgressStatus.Completed);
      this.progressProxy.d();
    }
  }
}
