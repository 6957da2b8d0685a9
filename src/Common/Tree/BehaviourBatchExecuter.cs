/*
 * Runs one actor's behaviour tree through its container and holds back events that arrive while a
 * run is already under way on this executer. ScheduleUpdate runs an event at once when the
 * executer is idle and queues it otherwise. BatchExecute drains the queue and then runs one tick
 * with no event. Both take syncRoot and keep runningCounter at 1 for the length of a run,
 * resetting it in finally; ExecuteBehaviourTree forwards non-null events to the module's proxy
 * after the tree has run, and logs failures instead of throwing them.
 */
namespace Common.Tree
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Common;
	using Common.Mvc;
	using Life.Controller.Module;
	using Life.Model;

	/// <summary>
	/// 昀逹行器文力時迅速処埋。
	/// </summary>
	public sealed class BehaviourBatchExecuter
	{
		/// <summary>
		/// 行文器。
		/// </summary>
		private readonly IBehaviourContainer container;

		/// <summary>
		/// 動身。
		/// </summary>
		private readonly IBehaviourActor actor;

		/// <summary>
		/// 桔諒文力。
		/// </summary>
		private readonly BehaviourModule module;

		/// <summary>
		/// 桔諒。
		/// </summary>
		private readonly IMvcHandler mvc;

		/// <summary>
		/// 命令圭和。
		/// </summary>
		private readonly Queue<IBehaviourTreeEvent> contextQueue = new Queue<IBehaviourTreeEvent>();

		/// <summary>
		/// 並佩叫。
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// 鯉鎮器計伏。
		/// </summary>
		private long runningCounter;

		/// <summary>
		/// 初始化一個昀逹行器文力器。
		/// </summary>
		/// <param name="b">動身。</param>
		/// <param name="c">行文器機埋。</param>
		/// <param name="d">桔諒文力機埋。</param>
		/// <exception cref="ArgumentNullException">行文器是空悶。</exception>
		/// <exception cref="ArgumentNullException">動身是空悶。</exception>
		public BehaviourBatchExecuter(IBehaviourActor b, IBehaviourContainer c, BehaviourModule d, IMvcHandler e)
		{
			if (null == c)
			{
				throw new ArgumentNullException(za.bhw.ew());
			}

			if (null == b)
			{
				throw new ArgumentNullException(za.bhw.eX());
			}

			this.actor = b;
			this.container = c;
			this.module = d;
			this.mvc = e;
		}

		/// <summary>
		/// 従劔列中昀逹行。
		/// </summary>
		public void BatchExecute()
		{
			lock (this.syncRoot)
			{
				// Both callers hold syncRoot, and Monitor locks are reentrant, so this compare
				// fails only when the running thread calls back in during a run; a nested
				// BatchExecute then does nothing.
				if (0 == Interlocked.CompareExchange(ref this.runningCounter, 1L, 0L))
				{
					try
					{
						if (this.contextQueue.Count > 0)
						{
							IBehaviourTreeEvent currentContext;
							while (this.contextQueue.Count > 0 && null != (currentContext = this.contextQueue.Dequeue()))
							{
								this.ExecuteBehaviourTree(currentContext);
							}
						}

						// This null-event tick runs on every batch, even when the queue was empty;
						// the proxy is not called for it.
						this.ExecuteBehaviourTree(null);
					}
					finally
					{
						// The finally matters for ThreadAbortException, which the runtime raises
						// again after its empty catch below. Without it the flag would stay at 1
						// and every later call would be skipped.
						Interlocked.Exchange(ref this.runningCounter, 0L);
					}
				}
			}
		}

		/// <summary>
		/// 帝宛桔諒倖方念。
		/// </summary>
		/// <param name="b">数拝。</param>
		public void ScheduleUpdate(IBehaviourTreeEvent b)
		{
			lock (this.syncRoot)
			{
				if (0 == Interlocked.CompareExchange(ref this.runningCounter, 1L, 0L))
				{
					try
					{
						this.ExecuteBehaviourTree(b);
					}
					finally
					{
						Interlocked.Exchange(ref this.runningCounter, 0L);
					}
				}
				else if (b != null)
				{
					// An event queued here waits for the next BatchExecute, or for the drain loop
					// when that loop is the outer run.
					this.contextQueue.Enqueue(b);
				}
			}
		}

		/// <summary>
		/// 桔諒倖方念。
		/// </summary>
		/// <param name="behaviourTreeEvent">桔諒事嶄。</param>
		public void ExecuteBehaviourTree(IBehaviourTreeEvent behaviourTreeEvent)
		{
			try
			{
				IBehaviourTreeEvent currentBehaviourTreeEvent = behaviourTreeEvent;
				this.container.ExecuteBehaviourTree(this.mvc, this.actor, currentBehaviourTreeEvent);
				if (currentBehaviourTreeEvent != null)
				{
					this.module.BehaviourProxy.A(this.actor, currentBehaviourTreeEvent);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				Log.Error(za.bhw.ex(), za.bhw.eY(), ex, this.actor, behaviourTreeEvent);
			}
		}

		/// <summary>
		/// 清理。
		/// </summary>
		public void Clear()
		{
			// do nothing.
		}
	}
}
