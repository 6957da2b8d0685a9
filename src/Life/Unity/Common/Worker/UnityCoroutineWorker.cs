/*
 * Runs a pool worker as a Unity coroutine: a start launches at most one coroutine on the owning
 * pool's MonoBehaviour, and a stop lets the next start launch a new one.
 */
using Common.Worker;
using UnityEngine;

namespace Life.Unity.Common.Worker
{
	public sealed class UnityCoroutineWorker : WorkerBase
	{
		public    static long      InstanceCounter;



		

		private Coroutine coroutine;




		protected override bool StartCheck ()
		{
			if (this.coroutine == null)
			{
				// Static count of coroutines launched by all workers together.
				UnityCoroutineWorker.InstanceCounter++;


				var manager = (UnityCoroutineWorkerPool) this.Pool;

				this.coroutine = manager.MonoBehaviour.StartCoroutine (LifeViewMonoBehaviour.CoroutineWorkerRunner.Run (this));
			}


			return true;
		}

		protected override bool OnStop ()
		{
			// Only the reference is cleared, so the next StartCheck launches a new coroutine.
			this.coroutine = null;


			return true;
		}

		protected override bool AssignJob (IJob job)
		{
			return true;
		}
	}
}
