/*
 * A pool worker that owns one background thread running the pool's WorkThread loop with itself as
 * parameter; assigning and stopping need nothing more here, since that loop reads this worker's
 * Job and RunState.
 */
using System.Threading;

namespace Common.Worker
{
	/// <summary>
	/// Background thread worker.
	/// </summary>
	public sealed class BackgroundThreadWorker : WorkerBase
	{
		public static long InstanceCounter;
		Thread thread;

		#region Override
		/// <inheritdoc cref="WorkerBase.StartCheck()" />
		protected override bool StartCheck()
		{
			// Only the first start creates and starts a thread; later starts keep the existing
			// one.
			if( null == thread )
			{
				var pool = Pool as BackgroundThreadWorkerPool;
				thread = new Thread( pool.WorkThread );
				thread.Name = pool.Name + "::BackgroundThreadWorker::" +
					Interlocked.Increment( ref InstanceCounter );
				thread.IsBackground = true;
				thread.Priority = pool.WorkerPriority;
				thread.Start( this );
			}
			return true;
		}

		/// <inheritdoc cref="WorkerBase.OnStop()" />
		protected override bool OnStop()
		{
			return true;
		}

		/// <inheritdoc cref="WorkerBase.AssignJob(IJob)" />
		protected override bool AssignJob( IJob job )
		{
			return true;
		}
		#endregion

		internal void Abort()
		{
			if( thread.IsAlive )
				thread.Abort();
		}
	}
}
