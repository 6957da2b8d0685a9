/*
 * Drives coroutine workers from the Unity update loop instead of threads. Each update,
 * UpdateDeltaTime calls Coordinate, which hands queued jobs to workers whose Job is null. Each
 * worker's coroutine then calls WorkThread, which runs its job once and releases it unless it is
 * an infinite job that can still run.
 */
using Common.Collection;
using Common.Linq;
using Common.Worker;
using UnityEngine;
using System;

namespace Life.Unity.Common.Worker
{
	public class UnityCoroutineWorkerPool : WorkerPoolBase<UnityCoroutineWorker>
    {
		public enum WaitStrategyType
		{
			NULL                 =  0,
			WaitForEndOfFrame    =  1,
			WaitForFixedUpdate   =  2,
			WaitForSeconds       =  3,
			Default              =  WaitForSeconds,
		}




		public readonly MonoBehaviour MonoBehaviour;


		public WaitStrategyType WaitStrategy             = WaitStrategyType.WaitForSeconds;
		public float            WaitSeconds              = DefaultWaitSeconds;

		private const float DefaultWaitSeconds        = 0.002f;




		public UnityCoroutineWorkerPool (MonoBehaviour monoB) : this (monoB, WaitStrategyType.WaitForSeconds, DefaultWaitSeconds)
		{
		}

		public UnityCoroutineWorkerPool (MonoBehaviour monoB, WaitStrategyType strategy) : this (monoB, strategy, DefaultWaitSeconds)
		{
		}

		public UnityCoroutineWorkerPool (MonoBehaviour monoB, float waitSeconds) : this (monoB, WaitStrategyType.WaitForSeconds, waitSeconds)
		{
		}

		/// <summary>
		/// Takes milliseconds and divides by a float, so sub-second values survive; for example 16
		/// becomes 0.016 seconds.
		/// </summary>
		public UnityCoroutineWorkerPool (MonoBehaviour monoB, int msWaitSeconds) : this (monoB, WaitStrategyType.WaitForSeconds, (msWaitSeconds / 1000f))
		{
		}

		public UnityCoroutineWorkerPool (MonoBehaviour monoB, WaitStrategyType strategy, float waitSeconds) : base (1, 1)
		{
			this.MonoBehaviour = monoB;


			this.WaitStrategy        = strategy;

			this.WaitSeconds         = waitSeconds;
		}



		public void UpdateDeltaTime (float deltaTime)
		{
			this.Coordinate ();
		}


		/// <summary>
		/// Keeps giving queued jobs to idle workers until the queue is empty or the running count
		/// reaches the worker count.
		/// </summary>
		public override void Coordinate ()
		{
			while (0 < this.queueList.Count)
			{
				if (this.runningCounter < this.Workers.Count)
				{
					var suspendWorker = this.Workers.FirstOrDefault (worker => null == worker.Job);


					if (suspendWorker != null)
					{
						this.ReorderQueueProcessing (suspendWorker);
					}
				}
				else
				{
					break;
				}
			}
		}

		public override void WorkThread (object worker)
		{
			var workerBase = (WorkerBase) worker;

			if (workerBase.Job != null)
			{
				workerBase.Job.Run ();



				// A job is released after one run unless it is an Infinity job that can still run;
				// such a job stays assigned to its worker.
				if (workerBase.Job.CanRun == false || workerBase.Job.JobType != JobType.Infinity)
				{
					this.CompletedJob (workerBase);
				}
			}
		}
	}
}
