/*
 * Presents several lists as one read-only list whose positions run through the first list, then
 * the next, without copying items. Count is fixed at construction, and the indexer walks the lists
 * to turn a combined index into a position in one list. Mutating members and IndexOf throw
 * NotSupportedException, while CopyTo copies the lists back to back into the target array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Common.Collection
{
	public sealed class ReadOnlyUnionList<T> : IList<T>
	{
		private readonly List<IList<T>>	lists;
		/// <summary>
		/// Sum of the lists' sizes, taken in the constructor; it bounds the indexer and does not
		/// change if the lists do.
		/// </summary>
		private readonly int			count;

		public ReadOnlyUnionList(params IList<T>[] lists)
		{
			this.lists = new List<IList<T>>(lists.Length);
			foreach(var list in lists)
			{
				this.lists.Add(list);
				this.count += list.Count;
			}
		}

		#region ICollection<T> Members

		public bool Contains(T item)
			{ return this.lists.Any(i => i.Contains(item)); }

		public int Count
			{ get { return this.count; } }

		public bool IsReadOnly
			{ get { return true; } }

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			foreach(var collection in this.lists)
				foreach(var item in collection)
					yield return item;
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{ return this.GetEnumerator(); }

		#endregion

		#region IList<T> Members

		public T this[int index]
		{
			get
			{
				if(index < this.count)
				{
					var	offsetIndex = index;
					// Subtracts each earlier list's size until the index falls inside one list;
					// with sizes 2 and 3, index 3 skips the first list, leaving offset 1, and
					// returns item 1 of the second list.
					foreach(var list in this.lists)
					{
						if(offsetIndex < list.Count)
							return list[offsetIndex];

						offsetIndex -= list.Count;
					}
				}

				throw new IndexOutOfRangeException();
			}
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
			{ throw new NotSupportedException(); }
		public void Clear()
			{ throw new NotSupportedException(); }
		public bool Remove(T item)
			{ throw new NotSupportedException(); }

		#endregion

		#region IList<T> Members

		public int IndexOf(T item)
			{ throw new NotSupportedException(); }
		public void Insert(int index, T item)
			{ throw new NotSupportedException(); }
		public void RemoveAt(int index)
			{ throw new NotSupportedException(); }
		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach(var list in this.lists)
			{
				list.CopyTo(array, arrayIndex);
				arrayIndex += list.Count;
			}
		}

		#endregion
	}
}
