/*
 * Lets code hand out a list as an IList<T> while the indexer setter and all five mutators throw.
 * Reads are forwarded one to one, so indexes, Count, Contains and IndexOf give exactly what the
 * wrapped list or its snapshot gives.
 */
using System;
using System.Collections.Generic;

namespace Common.Collection
{
	/// <summary>
	/// Read-only view of a list. With copy set it keeps a snapshot, otherwise changes to the list
	/// show through. Mutating members throw NotSupportedException.
	/// </summary>
	public sealed class ReadOnlyList<T> : IList<T>
	{
		private readonly IList<T> list;

		/// <summary>
		/// Live view: nothing is copied, so later changes to list show through.
		/// </summary>
		public ReadOnlyList(IList<T> list) : this(list, false)
		{
		}

		public ReadOnlyList(IList<T> list, bool copy)
		{
			// The snapshot is shallow, so reference-type elements are still shared with the
			// source; with copy true a null list makes the List<T> constructor throw
			// ArgumentNullException, while with copy false it is stored as is.
			this.list = copy ? new List<T>(list) : list;
		}

		public T this[int index]
		{
			get { return this.list[index]; }
			set { throw new NotSupportedException(); }
		}

		public int Count
			{ get { return this.list.Count; } }

		public bool IsReadOnly
			{ get { return true; } }

		public bool Contains(T item)
			{ return this.list.Contains(item); }

		public int IndexOf(T item)
			{ return this.list.IndexOf(item); }

		public void CopyTo(T[] array, int arrayIndex)
			{ this.list.CopyTo(array, arrayIndex); }

		public IEnumerator<T> GetEnumerator()
			{ return this.list.GetEnumerator(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{ return this.GetEnumerator(); }

		public void Add(T item)
			{ throw new NotSupportedException(); }
		public void Clear()
			{ throw new NotSupportedException(); }
		public bool Remove(T item)
			{ throw new NotSupportedException(); }
		public void Insert(int index, T item)
			{ throw new NotSupportedException(); }
		public void RemoveAt(int index)
			{ throw new NotSupportedException(); }
	}
}
