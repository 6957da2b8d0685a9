/*
 * Batches outgoing requests by URI and sends them from one low-priority background thread. Add
 * enqueues under a lock and signals an auto-reset event. The worker waits for that signal, pauses
 * half a second so more requests can gather, then swaps out the whole dictionary and posts each
 * URI's queue as one request. Start must run before anything is sent, and Stop raises the abort
 * flag and wakes the worker.
 */
namespace Life.Model.Remote {
    using Common.Network;
    using Common.Network.Http;
    using Common.Network.Rest;
    using Common.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;

    internal sealed class RemoteQueueRunner {
        private readonly RemoteClient remoteClient;
        private readonly RemoteProxy remoteProxy;
        private readonly object syncRoot = new object();
        private readonly System.Threading.EventWaitHandle executeLocker = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Keyed by request URI. Add indexes it with no existence check, and the worker replaces it
        /// rather than clearing it.
        /// </summary>
        private Common.Collection.SafeAutoDictionary<string, System.Collections.Generic.Queue<IRequestData>> queues = new Common.Collection.SafeAutoDictionary<string, System.Collections.Generic.Queue<IRequestData>>(8);
        /// <summary>
        /// A nonzero value means stop. It is raised by Stop or by an unexpected worker error.
        /// </summary>
        private volatile int aborted;
        private System.Threading.Thread thread;

        public RemoteQueueRunner(RemoteProxy remoteProxy, RemoteClient remoteClient) {
            this.remoteClient = remoteClient;
            this.remoteProxy = remoteProxy;
        }

        public void Add(IRequestData data) {
            lock (syncRoot) {
                queues[data.URI].Enqueue(data);
            }
            // Set after the lock is released. An auto-reset event keeps one pending signal, so a
            // request added before the worker waits is not missed.
            executeLocker.Set();
        }

        public void Start() {
            thread = new System.Threading.Thread(WorkingThread);
            thread.Name = "RemoteQueueRunner";
            thread.Priority = System.Threading.ThreadPriority.Lowest;
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop() {
            if (thread != null && thread.IsAlive) {
                System.Threading.Interlocked.Increment(ref aborted);

                // Force to exit infinite sleeping.
                executeLocker.Set();
            }
        }

        private void WorkingThread() {
            try {
                while (aborted == 0) {
                    // Wait until there is some pending data to send.
                    while (ExecutableQueueExists() == false) {
                        if (aborted != 0)
                            break;

                        executeLocker.WaitOne();
                    }

                    System.Threading.Thread.Sleep(500);

                    if (aborted != 0)
                        break;

                    Common.Collection.SafeAutoDictionary<string, System.Collections.Generic.Queue<IRequestData>> queues;
                    // The swap lets Add fill a new dictionary, sized to the old count, while the
                    // taken one is sent outside the lock.
                    lock (syncRoot) {
                        queues = this.queues;
                        this.queues = new Common.Collection.SafeAutoDictionary<string, System.Collections.Generic.Queue<IRequestData>>(queues.Count);
                    }

                    // An exception is logged and the loop goes on. Any URIs of this batch not yet
                    // sent are discarded along with the swapped dictionary.
                    try {
                        ExecuteQueues(queues);
                    }
                    catch (System.Exception ex) {
                        global::Log.Warn(ex.ToString(), "Remote");
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) {
                // Cancels the abort so the thread leaves the method normally.
                System.Threading.Thread.ResetAbort();
            }
            catch (System.Exception ex) {
                global::Log.Warn(ex.ToString(), "Remote");
                System.Threading.Interlocked.Increment(ref aborted);
            }
        }

        private bool ExecutableQueueExists() {
            lock (syncRoot) {
                return 0 < queues.Count;
            }
        }

        private void ExecuteQueues(System.Collections.Generic.IDictionary<string, System.Collections.Generic.Queue<IRequestData>> queues) {
            if (aborted != 0)
                return;

            foreach (System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.Queue<Life.Model.Remote.IRequestData>> item in queues) {
                string uri = item.Key;
                System.Collections.Generic.Queue<IRequestData> requestDataItems = item.Value;

                // Every queued item for a URI goes into a single request body.
                RestResponseMessage response = remoteClient.Request(uri, requestDataItems.ToArray());
                string responseText = response.ReadAsText();
                if (remoteProxy != null) {
                    remoteProxy.A(response, responseText);
                }
            }
        }
    }
}
