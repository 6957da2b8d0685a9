using System.Threading;

namespace Common.Worker
{
	/// <summary>
	/// BackgroundThread Worker引擎
	/// </summary>
	public class BackgroundThreadWorkerPool : WorkerPoolBase<BackgroundThreadWorker>
	{
		/// <summary>
		/// The event handler.
		/// </summary>
		protected static EventWaitHandle eventHandler = new ManualResetEvent( true );

		/// <summary>
		/// The worker priority.
		/// </summary>
		protected internal readonly ThreadPriority WorkerPriority;

		/// <summary>
		/// The sleep time.
		/// </summary>
		protected internal int SleepTime;

		/// <summary>
		/// Initializes a new instance of the <see cref="Common.Worker.BackgroundThreadWorkerPool"/> class.
		/// </summary>
		/// <param name='sleepTime'>
		/// Sleep time.
		/// </param>
		/// <param name='priority'>
		/// Priority.
		/// </param>
		public BackgroundThreadWorkerPool( int sleepTime = 0, ThreadPriority priority = ThreadPriority.BelowNormal )
			: base( 1, 1 )
		{
			SleepTime = sleepTime;
			WorkerPriority = priority;
			AppendShutdownListener( this.Coordinate );
		}

		/// <inheritdoc cref="Common.Worker.WorkerPoolBase`1.Dispose()" />
		public override void Dispose()
		{
			RemoveShutdownListener( this.Coordinate );
			base.Dispose();
		}

		/// <inheritdoc cref="Common.Worker.WorkerPoolBase`1.Coordinate()" />
		public override void Coordinate()
		{
			eventHandler.Set();
		}

		/// <inheritdoc cref="Common.Worker.WorkerPoolBase`1.WorkThread(object)" />
		public override void WorkThread( object parameter )
		{
			// Each thread is started with its own worker as the parameter, see StartCheck.
			var bgworker = (BackgroundThreadWorker)parameter;

			// The loop, and with it the thread, ends once the worker is stopping.
			while( bgworker.RunState != WorkerRunState.Stopping )
			{
				lock( WaitingLock )
				{
					// 队列为空，或者是在暂停状态下
					// 不允许工作时，阻塞。
					while( HandleSuspendOrStopping( bgworker ) )
						eventHandler.WaitOne();
				}

				// 执行重排，队列时，需要锁定这里阻止其他线程也重新排队。
				lock( QueueSyncRoot )
				{
					// 为这个Job取得下一个Job，队列为空时job会变成null
					ReorderQueueProcessing( bgworker );
				}

				// 工作分配成功的话
				// 工作执行完后会有回调将worker释放，并触发工作队列检查机制。
				// 通过这样的机制来保持工作队列被彻底的执行。
				if( null != bgworker.Job )
				{
					// Runs the job, then frees the worker unless the job is a still-runnable
					// Infinity job.
					InternalWorkStart( bgworker );
					CompletedJob( bgworker );
				}
			}
		}

		/// <summary>
		/// ワーカーのJobを実行します。
		/// </summary>
		/// <param name="worker">Worker.</param>
		protected virtual void InternalWorkStart( WorkerBase worker )
		{
			// An Infinity job repeats with a SleepTime pause between runs until its CanRun turns
			// false.
			do
			{
				worker.Job.Run();
			}
			while( worker.Job.CanRun && ( worker.Job.JobType == JobType.Infinity && Pause() ) );
		}

		/// <summary>
		/// 处理暂停包含状态判断
		/// </summary>
		/// <param name='bgworker'>
		/// Bgworker.
		/// </param>
		protected bool HandleSuspendOrStopping( BackgroundThreadWorker bgworker )
		{
			// 不允许工作时，阻塞。
			var state = bgworker.RunState;
			if( state == WorkerRunState.Stopping )
			{
				return false;
			}
			else if( state == WorkerRunState.Suspend )
			{
				return true;
			}

			// 队列为空时阻塞
			lock( QueueSyncRoot )
			{
				return 0 == queueList.Count;
			}
		}

		/// <summary>
		/// 暂停工作要求
		/// </summary>
		protected bool Pause()
		{
			// SleepTime 0 only yields the rest of the time slice.
			Thread.Sleep( SleepTime );
			return true;
		}
	}
}
