/*
 * Drives UpdateHandler instances from background threads, one per registered name. Each thread
 * calls Update with the shared deltaTime and then sleeps sleepPeriod milliseconds, until
 * Unregister or Clear aborts it. deltaTime is not measured: every handler receives whatever
 * SetDeltaTime last stored, which is 1 until it is first set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Life.Controller
{
	public static class UpdateRunner
	{
		private static readonly Dictionary<string, Thread> threads = new Dictionary<string, Thread>();

		private static object syncRoot = new object();

		private static float deltaTime = 1f;

		public static void SetDeltaTime(float value)
		{
			Interlocked.Exchange(ref UpdateRunner.deltaTime, value);
		}

		public static void Register(string name, UpdateHandler handler, int sleepPeriod)
		{
			// sleepPeriod must be positive; zero or less throws before any thread starts.
			if (0 >= sleepPeriod) {
				throw new ArgumentException("sleepPeriod");
			}
			if (handler == null) {
				throw new ArgumentNullException("handler");
			}
			UpdateRunner.ThreadLoopParameters threadLoopParameters = new UpdateRunner.ThreadLoopParameters {
				SleepPeriod = sleepPeriod,
				Handler = handler
			};
			Thread thread = new Thread(UpdateRunner.HandleLoop);
			// Background threads do not keep the process alive.
			thread.IsBackground = true;
			thread.Start(threadLoopParameters);
			lock (syncRoot) {
				// Dictionary.Add throws on a name that is already registered.
				threads.Add(name, thread);
			}
		}

		public static void Unregister(string name)
		{
			lock (syncRoot) {
				// An unknown name is ignored.
				if (threads.ContainsKey(name)) {
					threads[name].Abort();
					threads.Remove(name);
				}
			}
		}

		public static void Clear()
		{
			lock (syncRoot) {
				foreach (KeyValuePair<string, Thread> current in threads) {
					current.Value.Abort();
				}
				threads.Clear();
			}
		}

		private static void HandleLoop(object parameters)
		{
			UpdateRunner.ThreadLoopParameters threadLoopParameters = (UpdateRunner.ThreadLoopParameters)parameters;
			while (true) {
				threadLoopParameters.Handler.Update(UpdateRunner.deltaTime);
				Thread.Sleep(threadLoopParameters.SleepPeriod);
			}
		}

		private struct ThreadLoopParameters
		{
			public UpdateHandler Handler;

			public int SleepPeriod;
		}
	}
}
