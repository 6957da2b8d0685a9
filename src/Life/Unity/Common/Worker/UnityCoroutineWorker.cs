using Common.Worker;
using UnityEngine;

namespace Life.Unity.Common.Worker
{
	public sealed class UnityCoroutineWorker : WorkerBase
	{
		public    static long      InstanceCounter;



		

		private Coroutine coroutine;




		/// <summary>
		/// Starts one coroutine per worker; repeated starts while it runs do nothing.
		/// </summary>
		protected override bool Start ()
		{
			if (this.coroutine == null)
			{
				UnityCoroutineWorker.InstanceCounter++;


				var manager = this.Pool.As<UnityCoroutineWorkerPool> ();

				this.coroutine = manager.MonoBehaviour.StartCoroutine (LifeViewMonoBehaviour.CoroutineWorkerRunner.Spawn (this));
			}


			return true;
		}

		/// <summary>
		/// Drops the handle only; the coroutine is not stopped here.
		/// </summary>
		protected override bool Stop ()
		{
			this.coroutine = null;


			return true;
		}

		/// <summary>
		/// Jobs run in the pool's Process, not here.
		/// </summary>
		protected override bool Process (IJob job)
		{
			return true;
		}
	}
}
