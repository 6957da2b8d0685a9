/*
 * Runs registered callbacks from Update, each with its own interval, start delay and loop count.
 * Register and Unregister only queue the change under their own locks. UpdateLists applies both
 * queues at the start of the next Update, so callbacks may register or unregister while updateList
 * is being walked. Every callback receives the same deltaTime, which Timer accumulates to decide
 * when it is due.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Life.Controller
{
    public sealed class UpdateHandler : IUpdateable
	{
		public delegate void UpdateCallback(float deltaTime);
        
		private const float DefaultInterval = 0f;

		private long queueCount;

		private long dequeueCount;

		private readonly List<UpdateTarget> updateList = new List<UpdateTarget>();

		private readonly List<UpdateTarget> queueList = new List<UpdateTarget>();

		private readonly List<UpdateCallback> dequeueList = new List<UpdateCallback>();

		private readonly object queueLock = new object();

		private readonly object dequeueLock = new object();

		public UpdateHandler()
		{
		}

		public void Register(UpdateCallback callback)
		{
			// Interval 0 and loops 0 make the callback run on every Update until it is
			// unregistered.
			Register(callback, 0f, 0f, 0);
		}

		public void Register(UpdateCallback callback, float delay = 0f)
		{
			// A one-shot: with loops 1 the callback runs once, after the delay has accumulated,
			// and is then dropped.
			Register(callback, 0f, delay, 1);
		}

		public void Register(UpdateCallback callback, float interval, float delay = 0f, int loops = 0)
		{
			if (callback == null) {
				throw new ArgumentNullException("callback");
			}
			lock (queueLock) {
				UpdateTarget updateTarget = new UpdateTarget {
					Callback = callback,
					Interval = interval,
					Loops = loops
				};
				// Timer starts at Interval minus delay, so the first call comes once the delay has
				// accumulated. For example, interval 1 and delay 3 start Timer at -2, which
				// reaches 1 after deltas summing 3.
				updateTarget.Timer += updateTarget.Interval - delay;
				queueList.Add(updateTarget);
				queueCount += 1L;
			}
		}

		public void Unregister(UpdateCallback callback)
		{
			if (callback != null) {
				lock (dequeueLock) {
					dequeueList.Add(callback);
					dequeueCount += 1L;
				}
			}
		}

		public void Update(float deltaTime)
		{
			UpdateLists();
			updateList.RemoveAll(target => target.Callback == null);
			using (List<UpdateTarget>.Enumerator enumerator = updateList.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					UpdateTarget current = enumerator.Current;
					current.Timer += deltaTime;
					if (current.Timer < current.Interval) {
						continue;
					}
					// Subtracting keeps the remainder, but a target fires at most once per Update
					// even when Timer spans several intervals.
					current.Timer -= current.Interval;
					current.Callback(deltaTime);
					// Decrements only positive loop counts. A count that reaches 0 marks this
					// target for removal.
					if (0 >= current.Loops || (current.Loops -= 1) != 0) {
						continue;
					}
					// Removes only this target, at the start of the next Update.
					current.Callback = null;
				}
			}
		}

		private void UpdateLists()
		{
			if (0L < Interlocked.Read(ref queueCount)) {
				lock (queueLock) {
					using (List<UpdateTarget>.Enumerator enumerator = queueList.GetEnumerator()) {
						while (enumerator.MoveNext()) {
							UpdateTarget current = enumerator.Current;
							updateList.Add(current);
						}
					}
					queueList.Clear();
					queueCount = 0L;
				}
			}
			// Removals run after queued additions. A callback that is unregistered and then
			// registered again before the next Update therefore ends up removed. Delegate equality
			// lets a new delegate for the same method and target match.
			if (0L < Interlocked.Read(ref dequeueCount)) {
				lock (dequeueLock) {
					foreach (UpdateCallback callback in dequeueList) {
						updateList.RemoveAll(target => target.Callback == callback);
					}
					dequeueList.Clear();
					dequeueCount = 0L;
				}
			}
		}

		private sealed class UpdateTarget
		{
			public float Timer;

			public float Interval;

			public int Loops;

			public UpdateCallback Callback;
		}
	}
}
