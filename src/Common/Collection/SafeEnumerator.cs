/*
 * Wraps an enumerator so that a lock on the given object is held for its whole life: it is taken
 * in the constructor and released in Dispose. Monitor.Exit must run on the thread that entered the
 * lock, so the enumerator should be disposed on the thread that created it.
 */
using System.Collections.Generic;
using System.Threading;

namespace Common.Collection
{
		public sealed class SafeEnumerator<T> : IEnumerator<T>
		{
				private readonly IEnumerator<T> innerEnumerator;
				private readonly object syncRoot;

				public SafeEnumerator(IEnumerable<T> source, object syncRoot)
				{
						this.syncRoot = syncRoot;
						Monitor.Enter(this.syncRoot);

						this.innerEnumerator = source.GetEnumerator();
				}

				#region IEnumerator<T> Members

				void System.IDisposable.Dispose()
				{
						Monitor.Exit(this.syncRoot);
						this.innerEnumerator.Dispose();
				}

				public bool MoveNext()
						{ return this.innerEnumerator.MoveNext(); }

				public void Reset()
						{ this.innerEnumerator.Reset(); }

				#region IEnumerator<T> Members

				public T Current
						{ get { return this.innerEnumerator.Current; } }

				object System.Collections.IEnumerator.Current
						{ get { return this.Current; } }

				#endregion

				#endregion
		}
}
