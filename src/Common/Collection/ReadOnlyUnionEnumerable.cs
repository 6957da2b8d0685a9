/*
 * Presents several sequences as one read-only collection, yielding every item of the first
 * sequence, then the second, and so on, without copying them. The sequences are held by reference,
 * so enumeration and Contains see their current contents, while Add, Clear, Remove and CopyTo
 * throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Common.Collection
{
	public sealed class ReadOnlyUnionEnumerable<T> : ICollection<T>
	{
		private readonly List<IEnumerable<T>>	innerCollections;
		/// <summary>
		/// Filled on the first Count read and then reused, so later growth or shrinkage of the
		/// inner sequences is not reflected.
		/// </summary>
		private int?							count;

		public ReadOnlyUnionEnumerable(params IEnumerable<T>[] collections)
		{
			this.innerCollections = new List<IEnumerable<T>>(collections.Length);
			foreach(var collection in collections)
			   this.innerCollections.Add(collection);
		}

		#region ICollection<T> Members

		public bool Contains(T item)
			{ return this.innerCollections.Any(i => i.Contains(item)); }

		public int Count
		{
			get
			{
				if(!this.count.HasValue)
					this.count = this.innerCollections.Sum(i => i.Count());

				return this.count.Value;
			}
		}

		public bool IsReadOnly
			{ get { return true; } }

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			foreach(var collection in this.innerCollections)
				foreach(var item in collection)
					yield return item;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{ return this.GetEnumerator(); }

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
			{ throw new NotSupportedException(); }
		public void Clear()
			{ throw new NotSupportedException(); }
		public bool Remove(T item)
			{ throw new NotSupportedException(); }

		public void CopyTo(T[] array, int arrayIndex)
			{ throw new NotSupportedException(); }

		#endregion
	}
}
