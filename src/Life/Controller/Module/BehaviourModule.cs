/*
 * Keeps one tick job per behaviour actor and hands those jobs to worker pools chosen by PoolType.
 * Registering an actor builds an executer and a tick job, runs the executer once, records the job
 * and enqueues it on the matching pool; unregistering sets CanRun to false and forgets the job.
 * FireEvent schedules an event on the actor's executer, while ExecuteBehaviourTree runs a
 * container's tree directly without any job. The constructor registers the proxy and the commands
 * that call these methods, and Dispose removes commands and the proxy and stops every recorded
 * job.
 */
namespace Life.Controller.Module
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using Common.Mvc;
	using Common.Tree;
	using Common.Worker;
	using Life.Model;

	/// <summary>
	/// 發喘桔諒械。
	/// </summary>
	public sealed class BehaviourModule : IModule, IDisposable
	{
		/// <summary>
		/// 桔諒和持玻。
		/// </summary>
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		private BehaviourProxy behaviourProxy;

		/// <summary>
		/// 桔諒。
		/// </summary>
		private readonly IMvcHandler mvc;

		/// <summary>
		/// 戦続和。
		/// </summary>
		private readonly Dictionary<IBehaviourActor, BehaviourTickJob> jobList = new Dictionary<IBehaviourActor, BehaviourTickJob>();

		/// <summary>
		/// 垂攪請寄。
		/// </summary>
		private readonly Dictionary<PoolType, IWorkerPool> workerPools = new Dictionary<PoolType, IWorkerPool>();

		/// <summary>
		/// 初始化一個桔諒械。
		/// </summary>
		/// <param name="a">桔諒。</param>
		/// <param name="b">標尚。</param>
		public BehaviourModule(IMvcHandler a, IWorkerPool b)
		{
			this.mvc = a;
			// The proxy exists before any command is registered, and executers reach it through
			// this property when they forward events.
			this.BehaviourProxy = new BehaviourProxy();
			this.mvc.ModelHandler.RegisterModelProxy(this.BehaviourProxy);
			// A null pool is skipped, so until RegisterWorkerPool adds one, registered jobs are
			// recorded but not enqueued anywhere.
			if (null != b)
			{
				this.workerPools.Add(PoolType.Normal, b);
			}

			// Each command class handles both its register and its unregister notification, so
			// each class is registered under two IDs, with a separate instance for each.
			this.mvc.GetController().RegisterCommand(BehaviourRegisterDemandNotification.ID, new Life.Controller.Commands.BehaviourRegisterDemandCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourUnregisterDemandNotification.ID, new Life.Controller.Commands.BehaviourRegisterDemandCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourRegisterTileObjectNotification.ID, new Life.Controller.Commands.BehaviourRegisterTileObjectCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourUnregisterTileObjectNotification.ID, new Life.Controller.Commands.BehaviourRegisterTileObjectCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourRegisterQuestNotification.ID, new Life.Controller.Commands.BehaviourRegisterQuestCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourUnregisterQuestNotification.ID, new Life.Controller.Commands.BehaviourRegisterQuestCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourRegisterPlayfieldZoneNotification.ID, new Life.Controller.Commands.BehaviourRegisterPlayfieldZoneCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourUnregisterPlayfieldZoneNotification.ID, new Life.Controller.Commands.BehaviourRegisterPlayfieldZoneCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourFireEventRegisteredNotification.ID, new Life.Controller.Commands.BehaviourFireEventCommand(this));
			this.mvc.GetController().RegisterCommand(BehaviourFireEventUnregisteredNotification.ID, new Life.Controller.Commands.BehaviourFireEventCommand(this));
		}

		/// <summary>
		/// 垂攪請寄。
		/// </summary>
		public enum PoolType
		{
			/// <summary>
			/// 低。
			/// </summary>
			Low = 0,

			/// <summary>
			/// 玖。
			/// </summary>
			Normal = 1,

			/// <summary>
			/// 些。
			/// </summary>
			High = 2,

			/// <summary>
			/// 橘竃。
			/// </summary>
			Default = Normal,
		}

		/// <summary>
		/// 桔諒和持玻。
		/// </summary>
		internal BehaviourProxy BehaviourProxy
		{
			get
			{
				return this.behaviourProxy;
			}

			private set
			{
				this.behaviourProxy = value;
			}
		}

		/// <summary>
		/// 増紗請寄。
		/// </summary>
		/// <param name="b">盃格恠念巷。</param>
		public void RegisterWorkerPool(PoolType a, IWorkerPool b)
		{
			if (null == b)
			{
				throw new ArgumentNullException(za.bhw.qC());
			}

			// Every read or write of workerPools outside the constructor takes this lock.
			lock (this.workerPools)
			{
				if (!this.workerPools.ContainsKey(a))
				{
					this.workerPools.Add(a, b);
				}
				else
				{
					this.workerPools[a] = b;
				}
			}
		}

		/// <summary>
		/// 盃因請寄。
		/// </summary>
		/// <param name="a">盃因念巷。</param>
		public void UnregisterWorkerPool(PoolType a)
		{
			lock (this.workerPools)
			{
				// Only the lookup entry goes; jobs already handed to that pool are not touched
				// here, and later registrations of this type are not enqueued.
				this.workerPools.Remove(a);
			}
		}

		/// <summary>
		/// 清理。
		/// </summary>
		public void Dispose()
		{
			this.mvc.GetController().RemoveCommand(BehaviourRegisterTileObjectNotification.ID, BehaviourUnregisterTileObjectNotification.ID, BehaviourRegisterQuestNotification.ID, BehaviourUnregisterQuestNotification.ID, BehaviourRegisterPlayfieldZoneNotification.ID, BehaviourUnregisterPlayfieldZoneNotification.ID, BehaviourFireEventRegisteredNotification.ID, BehaviourFireEventUnregisteredNotification.ID);
			this.mvc.ModelHandler.RemoveModelProxy<BehaviourProxy>();

			// Jobs are copied out under the lock so that CanRun is set without holding jobList.
			List<BehaviourTickJob> jobs;
			lock (this.jobList)
			{
				// The jobs are forgotten here and stopped below, as on unregister, so their pools drop them.
				jobs = new List<BehaviourTickJob>(this.jobList.Values);
				this.jobList.Clear();
			}

			foreach (BehaviourTickJob job in jobs)
			{
				job.CanRun = false;
			}
		}

		/// <summary>
		/// 増紗桔諒器。
		/// </summary>
		/// <param name="a">桔諒動身。</param>
		/// <param name="b">桔諒機埋和型。</param>
		/// <param name="c">坪優請寄類宍。</param>
		internal void RegisterBehaviourComponent(IBehaviourActor a, IBehaviourContainer b, PoolType c = PoolType.Normal)
		{
			if (null == a)
			{
				throw new ArgumentNullException(za.bhw.eX());
			}

			if (null == b)
			{
				throw new ArgumentNullException(za.bhw.qc());
			}

			// A repeated registration of the same actor returns here and keeps the first container
			// and pool type.
			bool alreadyRegistered;
			lock (this.jobList)
			{
				alreadyRegistered = this.jobList.ContainsKey(a);
			}

			if (alreadyRegistered)
			{
				return;
			}

			// The executer's first BatchExecute runs before the job is recorded, so the tree gets
			// an initial tick with no event, and a FireEvent arriving meanwhile finds no job and
			// drops its event.
			BehaviourBatchExecuter tickService = new BehaviourBatchExecuter(a, b, this, this.mvc);
			BehaviourTickJob tickJob = new BehaviourTickJob(tickService, c);

			tickService.BatchExecute();

			lock (this.jobList)
			{
				this.jobList.Add(a, tickJob);
			}

			lock (this.workerPools)
			{
				IWorkerPool targetPool;
				// With no pool of this type the job stays recorded but unqueued, and its executer
				// is reached only through FireEvent.
				if (this.workerPools.TryGetValue(c, out targetPool))
				{
					targetPool.Enqueue(tickJob);
				}
			}
		}

		/// <summary>
		/// 盃因桔諒器。
		/// </summary>
		/// <param name="a">桔諒動身。</param>
		internal void UnregisterBehaviourComponent(IBehaviourActor a)
		{
			if (null == a)
			{
				throw new ArgumentNullException(za.bhw.eX());
			}

			BehaviourTickJob thisJob;

			lock (this.jobList)
			{
				this.jobList.TryGetValue(a, out thisJob);
			}

			// Unregistering an unknown actor does nothing.
			if (null != thisJob)
			{
				// The pool is not called; stopping relies on CanRun, and after removal FireEvent
				// for this actor does nothing.
				thisJob.CanRun = false;

				lock (this.jobList)
				{
					this.jobList.Remove(a);
				}
			}
		}

		/// <summary>
		/// 惹桔諒器。
		/// </summary>
		/// <param name="a">桔諒動身。</param>
		/// <param name="b">桔諒。</param>
		/// <exception cref="ArgumentNullException">動身是空悶。</exception>
		internal void FireEvent(IBehaviourActor a, IBehaviourTreeEvent b)
		{
			if (null == a)
			{
				throw new ArgumentNullException(za.bhw.eX());
			}

			BehaviourTickJob thisJob;

			lock (this.jobList)
			{
				this.jobList.TryGetValue(a, out thisJob);
			}

			// Events for actors without a job are dropped silently. A null event is accepted, and
			// ScheduleUpdate then runs one plain tick if the executer is idle.
			if (null != thisJob)
			{
				BehaviourBatchExecuter tickService = thisJob.BehaviourTreeExecuter;
				tickService.ScheduleUpdate(b);
			}
		}

		/// <summary>
		/// 執行。
		/// </summary>
		/// <param name="behaviourContainer">桔諒機埋和型。</param>
		/// <param name="behaviourActor">桔諒動身。</param>
		/// <param name="behaviourTreeEvent">桔諒。</param>
		internal void ExecuteBehaviourTree(IBehaviourContainer behaviourContainer, IBehaviourActor behaviourActor, IBehaviourTreeEvent behaviourTreeEvent)
		{
			// Runs on the caller's thread and bypasses any executer, with its lock and queue, and
			// the event is not forwarded to the proxy.
			behaviourContainer.ExecuteBehaviourTree(this.mvc, behaviourActor, behaviourTreeEvent);
		}
	}
}
