/*
 * Drives a worker from a Unity coroutine. Each pass calls the pool's WorkThread for the worker,
 * then yields the wait object that the pool's WaitStrategy selects, so Unity resumes the loop
 * later. The loop ends once the worker's RunState reads Stopping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Common.Worker;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    internal static class CoroutineWorkerRunner
    {
        /// <summary>
        /// Runs the worker's job through its pool once per wait until the worker is stopping.
        /// </summary>
        public static IEnumerator Run(UnityCoroutineWorker worker)
        {
            // Throws InvalidCastException if the worker's pool is not a UnityCoroutineWorkerPool.
            var pool = (UnityCoroutineWorkerPool)worker.Pool;
            // The wait enumerator is created once, before the loop, and stepped with MoveNext on
            // each pass.
            var wait = CoroutineWorkerRunner.Run(pool);

            // RunState is checked before each work call, so a worker that is already Stopping does
            // no work at all.
            while (worker.RunState != global::Common.Worker.WorkerRunState.Stopping)
            {
                worker.Pool.WorkThread(worker);
                wait.MoveNext();
                yield return wait.Current;
            }
        }

        public static IEnumerator Run(UnityCoroutineWorkerPool pool)
        {
            switch (pool.WaitStrategy)
            {
                case UnityCoroutineWorkerPool.WaitStrategyType.NULL:
                    yield return null;
                    break;

                case UnityCoroutineWorkerPool.WaitStrategyType.WaitForEndOfFrame:
                    yield return new WaitForEndOfFrame();
                    break;

                case UnityCoroutineWorkerPool.WaitStrategyType.WaitForFixedUpdate:
                    yield return new WaitForFixedUpdate();
                    break;

                case UnityCoroutineWorkerPool.WaitStrategyType.WaitForSeconds:
                    yield return new WaitForSeconds(pool.WaitSeconds);
                    break;
            }
        }
    }
}
