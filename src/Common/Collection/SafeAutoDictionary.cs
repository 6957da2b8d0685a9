/*
 * Wraps a Dictionary behind one lock object and, on reading a missing key, creates a new TValue
 * with its parameterless constructor and stores it, so every key read through the indexer or
 * TryGetValue yields a value. Values cannot be assigned: the indexer setter and Add throw
 * NotSupportedException, so entries appear only by auto-creation and leave through Remove or
 * Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Collection
{
	public class SafeAutoDictionary<TKey, TValue> : IDictionary<TKey, TValue>
		where TValue : new()
	{
		private readonly Dictionary<TKey, TValue>	dictionary;
		private readonly object						syncRoot	= new object();

		public SafeAutoDictionary()
			{ dictionary = new Dictionary<TKey, TValue>(); }
		public SafeAutoDictionary(int capacity)
			{ dictionary = new Dictionary<TKey, TValue>(capacity); }
		public SafeAutoDictionary(IEqualityComparer<TKey> comparer)
			{ dictionary = new Dictionary<TKey, TValue>(comparer); }
		public SafeAutoDictionary(int capacity, IEqualityComparer<TKey> comparer)
			{ dictionary = new Dictionary<TKey, TValue>(capacity, comparer); }

		public int Count
			{ get { return dictionary.Count; } }

		#region IDictionary<TKey,TValue> Members

		public TValue this[TKey key]
		{
			get
			{
				lock(syncRoot)
				{
					TValue value;
					// Lookup, creation and insertion happen under the same lock, so two threads
					// reading the same missing key share one new instance; with TValue List<int>,
					// both get the same list.
					if(!dictionary.TryGetValue(key, out value))
					{
						value = new TValue();
						dictionary.Add(key, value);
					}

					return value;
				}
			}
			set { throw new NotSupportedException(); }
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			// Monitor locks are re-entrant, so the indexer taking syncRoot again on this thread
			// does not block.
			lock(syncRoot)
				{ value = this[key]; }

			// A missing key is created rather than reported, so this is true on every return.
			return true;
		}

		public void Add(TKey key, TValue value)
			{ throw new NotSupportedException(); }
		public bool ContainsKey(TKey key)
		{
			lock(syncRoot)
				return dictionary.ContainsKey(key);
		}

		public void Clear()
		{
			lock(syncRoot)
				dictionary.Clear();
		}

		public bool Remove(TKey key)
		{
			lock(syncRoot)
				return dictionary.Remove(key);
		}

		public ICollection<TKey> Keys
		{
			get
			{
				// Returns the inner dictionary's live key view; the lock covers only fetching it,
				// not later reads of it.
				lock(syncRoot)
					return this.dictionary.Keys;
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				lock(syncRoot)
					return this.dictionary.Values;
			}
		}

		#endregion

		#region IEnumerable<KeyValuePair<TKey,TValue>> Members

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			// The iterator takes the lock on the first MoveNext and keeps it until the loop
			// finishes or the enumerator is disposed, so calls from other threads wait meanwhile.
			lock(syncRoot)
			{
				foreach(var kvp in dictionary)
					yield return kvp;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock(syncRoot)
			{
				foreach(var kvp in dictionary)
					yield return kvp;
			}
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
			{ this.Add(item.Key, item.Value); }
		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			lock(this.syncRoot)
				return this.dictionary.Contains(item);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			lock(this.syncRoot)
				((ICollection<KeyValuePair<TKey, TValue>>)this.dictionary).CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
		{
			get { return false; }
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			lock(this.syncRoot)
				return ((ICollection<KeyValuePair<TKey, TValue>>)this.dictionary).Remove(item);
		}

		#endregion
	}
}
