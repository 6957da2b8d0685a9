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

        // A sequence job (the behaviour trees' tick) that ends itself on its third run.
        class Tick : SequenceJob
        {
            public int Runs;
            public override void Run() { if ( ++Runs == 3 ) CanRun = false; }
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
            var tick = new Tick();
            pool.Enqueue( tick );

            for ( var frame = 0; frame < 10; frame++ )
            {
                pool.UpdateDeltaTime( Time.deltaTime );
                PlayerLoop.Step();
            }

            // Plain jobs run once; a sequence job runs again on later passes while it can run.
            Assert.Equal( 11, runs );
            Assert.Equal( 3, tick.Runs );
            Object.Destroy( host.gameObject );
        }

        // A job enqueued while the frame pool's queue still holds work runs once that work is done, with no later Enqueue.
        [Fact]
        public void FpsPoolRunsJobsHeldWhileItsQueueWasBusy()
        {
            var pool = new UnityFpsWorkerPool( System.Threading.ThreadPriority.Normal );
            var started = new System.Threading.ManualResetEventSlim();
            var gate = new System.Threading.ManualResetEventSlim();
            var ran = new System.Threading.CountdownEvent( 2 );
            pool.Resume();
            pool.Enqueue( new ActionJob( () => { started.Set(); gate.Wait(); } ) );
            Assert.True( started.Wait( 5000 ) );
            pool.Enqueue( new ActionJob( () => ran.Signal() ) ); // waits in the base queue behind the running job
            pool.Enqueue( new ActionJob( () => ran.Signal() ) ); // held back: the base queue is not empty
            gate.Set();
            Assert.True( ran.Wait( 5000 ) );
            pool.Dispose();
        }
    }
}
