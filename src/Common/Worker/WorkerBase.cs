using System;

namespace Common.Worker
{
	/// <summary>
	/// Worker 基类
	/// </summary>
	public abstract class WorkerBase
	{
		/// <summary>
		/// The sync root.
		/// </summary>
		protected readonly object SyncRoot = new object();

		/// <summary>
		/// The run state.
		/// </summary>
		protected volatile WorkerRunState runState;

		/// <summary>
		/// The current could be not threadsafe.
		/// </summary>
		protected volatile WorkerJobState jobState;

		/// <summary>
		/// The complete.
		/// </summary>
		private Action<WorkerBase> complete;

		/// <summary>
		/// 工作对象
		/// </summary>
		private volatile IJob job;

		/// <summary>
		/// The wp.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
		IWorkerPool workerPoolField;

		/// <summary>
		/// 有个开始检查，这个是为了响应同时Stop的可能性，达到一个同步点。
		/// </summary>
		/// <returns>
		/// The start check.
		/// </returns>
		protected abstract bool StartCheck();

		/// <summary>
		/// 工作分配，绝对响应JobStat的可能性
		/// </summary>
		/// <returns>
		/// The to job.
		/// </returns>
		/// <param name='job'>
		/// Job.
		/// </param>
		protected abstract bool AssignJob( IJob job );

		/// <summary>
		/// Stop the specified worker.
		/// </summary>
		/// <returns>
		/// The stop.
		/// </returns>
		protected abstract bool OnStop();

		/// <summary>
		/// アサインしているJobを取得します。
		/// 
		/// 取得できるJobが表すのは最初にWorkerPoolから割当てられた一つの工作のJobのみです。
		/// シーケンスを選択した場合、コンストラクタから順次実行しますが、
		/// コレクション内のJobではなく、常にターゲットとしている一つのJobです。
		/// </summary>
		/// <value>
		/// The job.
		/// </value>
		public IJob Job
		{
			get { return job; }
			private set { job = value; }
		}

		/// <summary>
		/// 割当されているWorkerPoolを取得または設定します
		/// </summary>
		/// <value>
		/// The pool.
		/// </value>
		public IWorkerPool Pool
		{
			get { return workerPoolField; }
			private set { workerPoolField = value; }
		}

		/// <summary>
		/// Workerの実行状態を取得
		/// </summary>
		/// <value>
		/// The state of the run.
		/// </value>
		public WorkerRunState RunState
		{
			get
			{
				// Locked so the state is read in step with Start, Stop, Resume and Supend.
				lock( SyncRoot )
				return runState;
			}
		}

		/// <summary>
		/// コールバック
		/// </summary>
		public void AppendCompleteListener( Action<WorkerBase> action )
		{
			lock( SyncRoot )
				complete += action;
		}

		/// <summary>
		/// コールバック削除
		/// </summary>
		public void RemoveCompleteListener( Action<WorkerBase> action )
		{
			lock( SyncRoot )
				complete -= action;
		}

		/// <summary>
		/// ワーカープールからの割当
		/// </summary>
		/// <param name="pool">Pool.</param>
		internal bool Start( IWorkerPool pool )
		{
			if( pool == null )
				throw new ArgumentNullException( "worker" );

			// Start and Stop share SyncRoot, so a concurrent Stop sees either Starting or the
			// final state.
			lock( SyncRoot )
			{
				runState = WorkerRunState.Starting;
				Pool = pool;
				var ret = StartCheck();
				if( ret )
					runState = WorkerRunState.Running;
				else
					runState = WorkerRunState.NotStarted;
				return ret;
			}
		}

		/// <summary>
		/// Stop this instance.
		/// </summary>
		internal bool Stop()
		{
			lock( SyncRoot )
			{
				// Repeated Stop calls, or a Stop on a worker that never started, do nothing and
				// report success.
				if( runState != WorkerRunState.Stopping && runState != WorkerRunState.NotStarted )
				{
					runState = WorkerRunState.Stopping;
					// Listeners are dropped so a stopped worker no longer reports completion to
					// the pool.
					complete = null;
					return OnStop();
				}
			}

			return true;
		}

		/// <summary>
		/// Resume the worker.
		/// </summary>
		internal void Resume()
		{
			lock( SyncRoot )
			{
				if( runState == WorkerRunState.Suspend )
					runState = WorkerRunState.Running;
			}
		}

		/// <summary>
		/// Pause the worker.
		/// </summary>
		internal void Supend()
		{
			lock( SyncRoot )
			{
				if( runState == WorkerRunState.Running )
					runState = WorkerRunState.Suspend;
			}
		}

		/// <summary>
		/// Backs the job;JobがNullだったらBackできる。
		/// JobStateも重要
		/// </summary>
		/// <returns>
		/// The job.
		/// </returns>
		internal bool ToJob( IJob job )
		{
			if( job == null )
				throw new ArgumentNullException( "job" );

			// A worker holding a job keeps it; the return tells the caller whether any job is
			// held, not whether this one was taken.
			if( null == Job )
			{
				this.Job = job;
				if( AssignJob( job ) )
					jobState = WorkerJobState.Busy;
			}

			return null != Job;
		}

		/// <summary>
		/// Idle this instance.
		/// </summary>
		internal void Idle()
		{
			// The job is cleared before listeners run so they see the worker as free.
			Job = null;
			jobState = WorkerJobState.Idle;
			if( null != complete )
				complete( this );
		}
	}
}
