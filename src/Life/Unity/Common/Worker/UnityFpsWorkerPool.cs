/*
 * Throttles a background-thread pool so that queued jobs reach it in batches, at most one batch
 * per frame interval. Enqueue collects jobs in a private requeue list. Only when the base queue is
 * empty does it swap that list out, sleep for the rest of the interval measured from lastStart,
 * and pass the whole batch to the base. UpdateDeltaTime sets the interval from the main thread.
 * InternalWorkStart records the first start of each batch.
 */
using Common.Linq;
using Common.Worker;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Life.Unity.Common.Worker
{
    public sealed class UnityFpsWorkerPool : BackgroundThreadWorkerPool
    {
        /// <summary>
        /// Guards requeueList; requeueHandler serialises the empty check, the wait and the
        /// hand-off, so only one batch is released at a time.
        /// </summary>
        private readonly object requeueSyncRoot = new object ();

        private readonly object requeueHandler = new object ();

        private volatile Queue<IJob> requeueList = new Queue<IJob> ();



        /// <summary>
        /// Ticks of the first job start since the last batch was released; 0 means no start yet.
        /// </summary>
        private long lastStart;

        /// <summary>
        /// Frame interval in seconds; it is volatile because the main thread writes it and pool
        /// threads read it.
        /// </summary>
        private volatile float delta;



        public UnityFpsWorkerPool (ThreadPriority priority) : base (0, priority)
        {
        }



        public void UpdateDeltaTime (float deltaTime)
        {
            delta = deltaTime;
        }

        protected override void InternalWorkStart (WorkerBase worker)
        {
            // Only the first start after a reset stores the time, because CompareExchange writes
            // only while the value is 0.
            Interlocked.CompareExchange (ref this.lastStart, DateTime.UtcNow.Ticks, 0);

            base.InternalWorkStart (worker);

            // Held jobs are handed on by an Enqueue that finds the base queue empty; one of them goes
            // through Enqueue again, so they do not wait for a later call.
            IJob held = null;
            var any = false;
            lock (this.requeueSyncRoot) if (any = 0 < this.requeueList.Count) held = this.requeueList.Dequeue ();
            if (any) Enqueue (held);
        }

        public override bool Enqueue (IJob job)
        {
            lock (this.requeueSyncRoot)
            {
                if (job == null) Log.Error (za.bhw.tj (), za.bhw.tK ());

                this.requeueList.Enqueue (job);
            }


            lock (this.requeueHandler)
            {
                var full = false;

                // Jobs are only moved on when the base queue is empty; otherwise they wait in the
                // requeue list for a later Enqueue (InternalWorkStart makes one after each job).
                lock (this.QueueSyncRoot) full = 0 == this.queueList.Count;


                if (full == true)
                {
                    Queue<IJob> clone;

                    lock (this.requeueSyncRoot)
                    {
                        var nullHandleJobCounter = this.requeueList.Count (queued => null == queued);

                        if (0 < nullHandleJobCounter)
                        {
                            Log.Error (za.bhw.tj (),
                                string.Concat (za.bhw.tk (), nullHandleJobCounter));
                        }


                        // Swapping in a new queue lets later calls collect into a fresh list while
                        // this batch is handed on.
                        clone = this.requeueList;


                        this.requeueList = new Queue<IJob> (clone.Count);


                        nullHandleJobCounter = clone.Count (queued => null == queued);

                        if (0 < nullHandleJobCounter)
                        {
                            Log.Error (za.bhw.tj (),
                                string.Concat (za.bhw.tL (), nullHandleJobCounter));
                        }
                    }





                    // Reading and zeroing in one step resets the batch clock. Example: a delta of
                    // 0.016 gives 160000 ticks; if 50000 ticks have passed since lastStart, the
                    // thread sleeps 110000 ticks, which is 11 ms. If no job has started since the
                    // last batch, currentStart is 0, elapsed is the whole clock value, and there
                    // is no sleep.
                    var currentStart = Interlocked.Exchange (ref this.lastStart, 0);

                    var intervalInTicks = ((long) (this.delta * 10000000));

                    var elapsed = DateTime.UtcNow.Ticks - currentStart;

                    var sleepTime = intervalInTicks - elapsed;

                    if (0 < sleepTime)
                    {
                        var waitTime = new TimeSpan (sleepTime);

                        // The sleep happens while requeueHandler is held, so other Enqueue calls
                        // wait as well.
                        Thread.Sleep (waitTime);
                    }




                    var nullJobCounter = clone.Count (queued => null == queued);

                    if (0 < nullJobCounter)
                    {
                        Log.Error (za.bhw.tj (),
                            string.Concat (za.bhw.tl (), nullJobCounter));
                    }

                    base.Enqueue (clone);
                }
            }


            return true;
        }
    }
}
