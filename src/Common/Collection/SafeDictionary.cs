/*
 * Wraps a Dictionary so that every member except Count reads or writes it under one private lock
 * object. Beyond the standard members it offers SetValue for insert-or-overwrite and TrySetValue
 * for insert-if-absent, and its Add keeps the existing value instead of throwing on a duplicate
 * key. Keys and Values hand out the inner dictionary's live views, and enumeration holds the lock
 * until the enumerator finishes or is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Collection
{
	public class SafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue>	dictionary;
		private readonly object						syncRoot	= new object();

		public SafeDictionary()
			{ dictionary = new Dictionary<TKey, TValue>(); }
		public SafeDictionary(int capacity)
			{ dictionary = new Dictionary<TKey, TValue>(capacity); }
		public SafeDictionary(IEqualityComparer<TKey> comparer)
			{ dictionary = new Dictionary<TKey, TValue>(comparer); }
		public SafeDictionary(int capacity, IEqualityComparer<TKey> comparer)
			{ dictionary = new Dictionary<TKey, TValue>(capacity, comparer); }

		public void SetValue(TKey key, TValue value)
		{
			lock(syncRoot)
			{
				if(this.dictionary.ContainsKey(key))
					this.dictionary[key] = value;
				else
					this.dictionary.Add(key, value);
			}
		}

		/// <summary>
		/// Keeps any existing value and returns whatever the key holds after the call: with "a"
		/// mapped to 1, TrySetValue("a", 2) returns 1; for an absent key it stores 2 and returns 2.
		/// </summary>
		public TValue TrySetValue(TKey key, TValue value)
		{
			lock(syncRoot)
			{
				if(!dictionary.ContainsKey(key))
					dictionary.Add(key, value);

				return dictionary[key];
			}
		}

		public int Count
			{ get { return dictionary.Count; } }

		#region IDictionary<TKey,TValue> Members

		public TValue this[TKey key]
		{
			get
			{
				// A missing key throws KeyNotFoundException from the inner dictionary; TryGetValue
				// is the non-throwing read.
				lock(syncRoot)
					return this.dictionary[key];
			}
			set
			{
				lock(syncRoot)
					this.dictionary[key] = value;
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock(syncRoot)
				return this.dictionary.TryGetValue(key, out value);
		}

		public void Add(TKey key, TValue value)
		{
			lock(syncRoot)
			{
				// A duplicate key is ignored and the old value kept, unlike Dictionary.Add.
				if(!this.dictionary.ContainsKey(key))
					this.dictionary.Add(key, value);
			}
		}

		public bool ContainsKey(TKey key)
		{
			lock(syncRoot)
				return this.dictionary.ContainsKey(key);
		}

		public void Clear()
		{
			lock(syncRoot)
				this.dictionary.Clear();
		}

		public bool Remove(TKey key)
		{
			lock(syncRoot)
				return this.dictionary.Remove(key);
		}

		public ICollection<TKey> Keys
		{
			get
			{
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
			// The lock is held across yields; a caller that stops early must dispose the
			// enumerator, as foreach does, to release it.
			lock(syncRoot)
			{
				foreach(var kvp in this.dictionary)
					yield return kvp;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock(this.syncRoot)
			{
				foreach(var kvp in this.dictionary)
					yield return kvp;
			}
		}

		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		/// <summary>
		/// Goes through Add, so a pair whose key already exists is dropped without error.
		/// </summary>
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

		/// <summary>
		/// Removes only when both the key and the value match the stored entry.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			lock(this.syncRoot)
				return ((ICollection<KeyValuePair<TKey, TValue>>)this.dictionary).Remove(item);
		}

		#endregion
	}
}
