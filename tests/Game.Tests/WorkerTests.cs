using Common.Worker;
using Life.Unity.Common.Worker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection( "Engine" )]
    public class WorkerTests
    {
        class Host : MonoBehaviour
        {
        }

        [Fact]
        public void CoroutinePoolRunsQueuedJobsOnThePlayerLoop()
        {
            var host = new GameObject( "workers" ).AddComponent<Host>();
            var pool = new UnityCoroutineWorkerPool( host, UnityCoroutineWorkerPool.WaitStrategyType.NULL );
            var runs = 0;
            pool.Resume();
            pool.Enqueue( new ActionJob( () => runs++ ) );
            pool.Enqueue( new ActionJob( () => runs += 10 ) );

            for ( var frame = 0; frame < 5; frame++ )
            {
                pool.UpdateDeltaTime( Time.deltaTime );
                PlayerLoop.Step();
            }

            Assert.Equal( 11, runs );
            Object.Destroy( host.gameObject );
        }
    }
}
