using System;
using System.Linq;
using System.Collections.Generic;
using Common.Collection;
using System.Threading;

namespace Common.Worker
{
	/// <summary>
	/// Worker管理を担当クラス。<see cref="Common.Worker.WorkerBase"/>と<see cref="Common.Worker.IJob"/>を扱います。
	/// </summary>
	public abstract class WorkerPoolBase<T0> : IWorkerPool, IDisposable where T0 : WorkerBase, new()
	{
		/// <summary>
		/// Enqueue throws once this many jobs are waiting.
		/// </summary>
		const int MaxQueueSize = 1000 * 100; // 100,000
		const int MinQueueSize = 1 << 7;  // 128

		/// <summary>
		/// The waiting lock.
		/// </summary>
		protected readonly object WaitingLock = new object();

		/// <summary>
		/// The sync root.
		/// </summary>
		protected readonly object WorkerSyncRoot = new object();

		/// <summary>
		/// The workers.
		/// </summary>
		protected readonly EnhancedHashSet<WorkerBase> Workers = new EnhancedHashSet<WorkerBase>();

		/// <summary>
		/// The queue list.
		/// </summary>
		protected readonly object QueueSyncRoot = new object();

		/// <summary>
		/// 工作Queue
		/// </summary>
		protected Queue<IJob> queueList = new Queue<IJob>( MinQueueSize );

		/// <summary>
		/// アクティブ状態
		/// </summary>
		protected volatile bool active = true;

		/// <summary>
		/// Worker累計
		/// </summary>
		protected long runningCounter;

		/// <summary>
		/// 停止リスナー
		/// </summary>
		private Action Shutdown;

		/// <summary>
		/// Starts paused; Reset or Resume clears it.
		/// </summary>
		protected bool paused = true;

		/// <summary>
		/// The worker max limit.
		/// </summary>
		protected ushort workerMaxLimit = 25;

		/// <summary>
		/// The worker min limit.
		/// </summary>
		protected ushort workerMinLimit = 10;

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkerPoolBase`1"/> class.
		/// </summary>
		/// <param name="minLimit">Minimum limit.</param>
		/// <param name="maxLimit">Max limit.</param>
		public WorkerPoolBase( ushort minLimit, ushort maxLimit )
		{
			SetLimit( minLimit, maxLimit );
		}

		/// <summary>
		/// Appends the shutdown listener.
		/// </summary>
		/// <param name="action"> Action.</param>
		protected void AppendShutdownListener( Action action )
		{
			Shutdown += action;
		}

		/// <summary>
		/// Removes the shutdown listener.
		/// </summary>
		/// <param name="action"> Action.</param> 
		protected void RemoveShutdownListener( Action action )
		{
			Shutdown -= action;
		}

		#region Publice Methods
		/// <summary>
		/// 获取用于Worker识别的唯一名称
		/// </summary>
		/// <value>名称</value>
		public string Name
		{
			get
			{
				return GetType().ToString();
			}
		}

		/// <summary>
		/// 枠に対するワークの平均数を計算します。
		/// </summary>
		/// <returns>The per worker.</returns>
		public float QueuePerWorker
		{
			get
			{
				lock( QueueSyncRoot )
				return Workers.Count <= 0 ? 0 : (float)queueList.Count / (float)Workers.Count;
			}
		}

		/// <summary>
		/// 工作をキューイングし、割当要求を行います。
		/// </summary>
		/// <returns>The release.</returns>
		/// <param name="job">Job.</param>
		public virtual bool Enqueue( IJob job )
		{
			// シャットダウン中の後始末と、シャットダウン後の要求拒絶
			if( !active )
				return false;

			// Checked after the active test, so a null job on an inactive pool returns false
			// instead of throwing.
			if( job == null )
				throw new ArgumentNullException( "worker" );

			// 队列实体
			lock( QueueSyncRoot )
			{
				// キューが上限に達します。
				if( queueList.Count >= MaxQueueSize )
					throw new System.InvalidOperationException( "Queue was failure.Because queue is max  size" );

				queueList.Enqueue( job );
			}

			// 队列重排
			ReorderQueue();
			return true;
		}

		/// <summary>
		/// Enqueue the specified worker.
		/// </summary>
		/// <returns>The release.</returns>
		/// <param name="jobs">Jobs.</param>
		public bool Enqueue( IEnumerable<IJob> jobs )
		{
			// シャットダウン中の後始末と、シャットダウン後の要求拒絶
			if( !active )
				return false;

			// 队列实体
			lock( QueueSyncRoot )
			{
				// Jobs added before the limit is hit stay queued when the exception is thrown.
				foreach( var job in jobs )
				{
					// キューが上限に達します。
					if( queueList.Count >= MaxQueueSize )
						throw new System.InvalidOperationException( "EnqueueJobs was failure.Because queue is max  size" );

					if( null == job )
						continue;

					queueList.Enqueue( job );
				}
			}

			// 队列重排
			ReorderQueue();
			return true;
		}

		public virtual bool Over( IJob job )
		{
			return Enqueue( job );
		}

		/// <summary>
		/// 指定したJobをキューから除きます。
		/// </summary>
		/// <returns>The unregister.</returns>
		/// <param name="job">Worker.</param>
		public bool Remove( IJob job )
		{
			// Rebuilds the queue without every reference-equal copy of the job; order of the rest
			// is kept.
			lock( QueueSyncRoot )
				queueList 
					= new Queue<IJob>( queueList.Where( ( i ) => i != job ) );
			return true;
		}

		/// <summary>
		/// Clear this queue.
		/// </summary>
		public void ClearQueue()
		{
			lock( QueueSyncRoot )
				queueList.Clear();
		}

		/// <summary>
		/// Start the queue
		/// </summary>
		/// <returns>The queue.</returns>
		public void Resume()
		{
			this.paused = false;

			// サスペンド中の ワーカーはスタートさせる
			lock( WorkerSyncRoot )
			{
				foreach( var worker in Workers )
					worker.Resume();
			}

			ReorderQueue();
		}

		/// <summary>
		/// Supend the queue.
		/// </summary>
		/// <returns>The queue.</returns>
		public void Pause()
		{
			this.paused = true;

			// ワーカーをサスペンドします
			lock( WorkerSyncRoot )
			{
				foreach( var worker in Workers )
					worker.Supend();
			}
		}

		/// <summary>
		/// Resets the queue.
		/// </summary>
		/// <returns>The queue.</returns>
		public void Reset()
		{
			// 一時停止中であれば、再開させる
			if( paused )
				Resume();
		}

		/// <summary>
		/// Sets the limit.
		/// </summary>
		/// <param name="minLimit">Minimum limit.</param>
		/// <param name="maxLimit">Max limit.</param>
		public void SetLimit( ushort minLimit, ushort maxLimit )
		{
			if( maxLimit < minLimit )
				throw new System.ArgumentException( "MaxLimit < MinLimit" );

			workerMinLimit = minLimit;
			workerMaxLimit = maxLimit;
			// A max limit of 0 marks the pool inactive, so Enqueue refuses jobs.
			active = 0 < workerMaxLimit;
		}

		/// <summary>
		/// シャットダウン処理です。
		/// </summary>
		public void ShutdownWorkers()
		{
			lock( WorkerSyncRoot )
			{
				foreach( var worker in Workers )
					worker.Stop();
			}

			// Listeners run after all workers are told to stop.
			if( null != Shutdown )
				Shutdown();
		}

		/// <inheritdoc/>
		public virtual void Dispose()
		{
			// Cleared first so Enqueue rejects jobs during shutdown.
			active = false;
			ShutdownWorkers();
			ClearQueue();
		}
		#endregion
		#region virtual methods
		/// <summary>
		/// CreateInstanceをオーバライドしてください。
		/// </summary>
		/// <returns>The instance.</returns>
		WorkerBase CreateInstance()
		{
			var worker = new T0();
			if( worker.Start( this ) )
			{
				worker.AppendCompleteListener( WorkerEnd );
				if( paused )
					worker.Supend();
			}
			else
			{
				// A failed worker is still returned as null and added to Workers by ReorderQueue.
				Log.Error( "WorkerPool", "worker didn't start." );
				worker.Stop();
				worker = null;
			}
			return worker;
		}

		/// <summary>
		/// Workers the end. 检查消费数量是否超过比限定多。然后 执行 worker.Stop()
		/// </summary>
		/// <param name="worker">Worker.</param>
		void WorkerEnd( WorkerBase worker )
		{
			// One running job finished; the counter was raised in ReorderQueueProcessing.
			var count = Interlocked.Decrement( ref runningCounter );
			bool removeCheckActiveWork;
			// 队列空了，但是Worker多余，
			lock( QueueSyncRoot )
			removeCheckActiveWork = ( queueList.Count == 0 && !( count < workerMinLimit ) );

			// キューが空ではないにも関わらずスレッドの消費数が最大数になった場合も削除選択
			bool queueIsBusinessally = runningCounter > workerMaxLimit;

			// キューが空でWorkerが最小数だった場合は削除処理を行わない
			if( removeCheckActiveWork || queueIsBusinessally )
			{
				lock( WorkerSyncRoot )
				Workers.Remove( worker );

				// Stop this worker
				worker.Stop();
				worker = null;
			}
		}

		// キュー内のJobに合わせたWorkerの割当を行います。以下の場合にここが呼ばれます。
		//  - キューにJobが新規登録された
		//  - Workerの終了処理に到達した
		//  - プール開始時
		// 基本的にこれ、Semaphore的利用。嫌ならオーバライドで。
		/// <summary>
		/// 队列重排
		/// </summary>
		void ReorderQueue()
		{
			// worker数が減っていても、リクエストが追いつく
			var queuePerLoop = Interlocked.Read( ref runningCounter );

			lock( WorkerSyncRoot )
			{
				// BESTなWorkerのminは起動する
				for( int liefWorker = Workers.Count; liefWorker < workerMinLimit; liefWorker++ )
					Workers.Add( CreateInstance() );

				// 既存のロード量を取得して、キューが増えている場合且つMax未満はスレッド追加
				if( queuePerLoop == Workers.Count && Workers.Count < workerMaxLimit )
					Workers.Add( CreateInstance() );
			}

			// Wakes waiting worker threads to pick up new jobs.
			Coordinate();
		}
		#endregion

		#region WorkThread
		/// <summary>
		/// Releases the peek.
		/// 将队列中的下一个工作交给此Worker
		/// </summary>
		/// <returns>
		/// ありますか？
		/// </returns>
		/// <param name='worker'>
		/// Worker.
		/// </param>
		protected bool ReorderQueueProcessing( WorkerBase worker )
		{
			// Callers hold QueueSyncRoot; this reads and changes the queue directly.
			if( 0 < queueList.Count )
			{
				var job = queueList.Peek();
				if( !job.CanRun )
				{
					// 不能运算，终止该工作
					queueList.Dequeue();
					// Only the head is discarded per call; the worker loop retries on its next
					// pass.
					return false;
				}

				// Workerが決まったのち、キューから削除してしまった方が良さそうなので確定するとキューから
				// いじわるなスレッドセーフ
				if( null != worker && worker.ToJob( job ) )
				{
					// 工作已被分配
					queueList.Dequeue();
					Interlocked.Increment( ref runningCounter );

					return true;
				}
			}

			// 工作队列空，或者没有分到工作
			return false;
		}

		/// <summary>
		/// 队列更新完成？后完成工作。
		/// Invokes the completed.
		/// </summary>
		/// <param name='w'>
		/// W.
		/// </param>
		protected void CompletedJob( WorkerBase w )
		{
			if( null == w )
				throw new ArgumentNullException( "worker" );
			if( null != w.Job )
			{
				// A running Infinity job keeps its worker, so Idle and the complete listeners are
				// skipped.
				if( w.Job.CanRun && w.Job.JobType == JobType.Infinity )
					return;
				var job = w.Job;
				w.Idle();
				// Removes any other queued copies of the same job and queues it once more behind
				// the others, so a sequence job runs again on a later pass.
				if( job.JobType == JobType.Sequencing && job.CanRun )
				{
					Remove( job );
					Over( job );
				}
			}
		}
		#endregion

		#region IWorkerPool
		/// <summary>
		/// Worker Timer
		/// </summary>
		public abstract void Coordinate();

		public abstract void WorkThread( object parameter );
		#endregion
	}
}
