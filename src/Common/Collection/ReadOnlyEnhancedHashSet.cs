/*
 * Exposes an EnhancedHashSet as an ICollection<T> without taking a copy, so whoever still holds
 * the set can change what readers see. Enumeration uses the set's own enumerator, so changing the
 * set during a loop makes MoveNext throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace Common.Collection
{
	/// <summary>
	/// Read-only view of a set; changes to the set show through. Mutating members throw
	/// NotSupportedException.
	/// </summary>
	public sealed class ReadOnlyEnhancedHashSet<T> : ICollection<T>
	{
		private readonly EnhancedHashSet<T> set;

		/// <summary>
		/// A null set is stored as is, and every read then throws NullReferenceException.
		/// </summary>
		public ReadOnlyEnhancedHashSet(EnhancedHashSet<T> set)
		{
			this.set = set;
		}

		public int Count
			{ get { return this.set.Count; } }

		public bool IsReadOnly
			{ get { return true; } }

		public bool Contains(T item)
			{ return this.set.Contains(item); }

		public void CopyTo(T[] array, int arrayIndex)
			{ this.set.CopyTo(array, arrayIndex); }

		public IEnumerator<T> GetEnumerator()
			{ return this.set.GetEnumerator(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{ return this.GetEnumerator(); }

		public void Add(T item)
			{ throw new NotSupportedException(); }
		public void Clear()
			{ throw new NotSupportedException(); }
		public bool Remove(T item)
			{ throw new NotSupportedException(); }
	}
}
