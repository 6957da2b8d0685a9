using System;
using System.Collections;
using System.Collections.Generic;

namespace Life.Model
{
	/// <summary>
	/// Using this class, you can map items onto property setter and getter. Useful if a root item
	/// exposes e.g. another root item whereas the value is stored.
	/// </summary>
	/// <remarks>
	/// The mapped items are always stored in a list.
	/// </remarks>
	/// <typeparam name="T0">The type of the root item.</typeparam>
	public sealed class ItemCollection<T0> : ICollection<T0> where T0 : RootItem
	{
		private readonly ItemManager manager;
		private readonly Type[] itemTypes;
		private readonly RootItem parentItem;
		private readonly Common.Collection.EnhancedHashSet<T0> innerCollection;
		private readonly object syncRoot;
		private T0 cachedFirst;
		#region CTOR

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemCollection{T0}"/> class.
		/// </summary>
		/// <param name="item">The item.</param>
		public ItemCollection(RootItem item)
		{
			this.innerCollection = new Common.Collection.EnhancedHashSet<T0>();
			this.syncRoot = new object();

			this.parentItem = item;
			// The collection types are read once here; each of them gets a notification whenever
			// membership changes.
			this.itemTypes = item.A();
			this.manager = item.Manager;
		}
		#endregion

		#region ICollection implementation
		/// <summary>
		/// Gets the item with the specified identifier
		/// </summary>
		/// <value>The item, <c>null</c> if no item was found.</value>
		public T0 this[uint identifier]
		{
			get
			{
				lock (this.syncRoot)
				{
					// Linear scan; throws if two items share an identifier.
					return Common.Linq.Enumerable.SingleOrDefault<T0>(this.innerCollection, i => (i.Id == identifier));
				}
			}
		}

		/// <summary>
		/// Determines if the item exists in collection;
		/// </summary>
		/// <param name="identifier">The item identifier.</param>
		/// <returns><c>true</c> if the item exists.</returns>
		public bool Contains(uint identifier)
		{
			lock (this.syncRoot)
			{
				// Ids the manager cannot resolve to T0 become null, which is then looked up as a
				// null item.
				return this.innerCollection.Contains(this.manager.b()[identifier] as T0);
			}
		}

		/// <summary>
		/// Determines whether the specified item is part of this instance.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		///   <c>True</c> if the item is part of this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(T0 item)
		{
			lock (this.syncRoot)
			{
				return this.innerCollection.Contains(item);
			}
		}

		/// <summary>
		/// Returns the fist item in collection.
		/// </summary>
		public T0 First
		{
			get
			{
				lock (this.syncRoot)
				{
					// Cached until that item is removed; throws on an empty collection. Later
					// additions do not refresh the cache.
					if (null == this.cachedFirst)
					{
						this.cachedFirst = Common.Linq.Enumerable.First<T0>(this.innerCollection);
					}
					return this.cachedFirst;
				}
			}
		}

		/// <summary>
		/// Allows to adds a new item to the collection.
		/// </summary>
		/// <param name="item">The new item.</param>
		public T0 AddItem(T0 item)
		{
			lock (this.syncRoot)
			{
				this.innerCollection.Add(item);
			}
			// Notification is sent outside the lock, so listeners may read the collection again.
			NotifyItemCollectionItemChanged();
			return item;
		}

		/// <summary>
		/// Allows to remove an item from the collection.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>True if the item was found and removed.</returns>
		public bool Remove(T0 item)
		{
			lock (this.syncRoot)
			{
				if (this.cachedFirst == item)
				{
					this.cachedFirst = null;
				}
				if (this.innerCollection.Remove(item))
				{
					// Unlike AddItem, this notifies while still holding the lock.
					NotifyItemCollectionItemChanged();
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Updates the list.
		/// </summary>
		/// <param name="ids">The object ids stored in the list.</param>
		internal void SetIdList(uint[] ids)
		{
			if (null == this.manager)
			{
				// Without a manager the ids cannot be resolved, so the list stays as it is and
				// nothing is notified.
				return; // Can not be determined
			}

			lock (this.syncRoot)
			{
				foreach (var idItem in ids)
				{
					var item = this.manager.b()[idItem] as T0;

					if (null != item)
					{
						// Merges into the existing contents without clearing them; ids that cannot
						// be resolved are skipped silently.
						this.innerCollection.Add(item);
					}
				}
			}
			NotifyItemCollectionItemChanged();
		}

		/// <summary>
		/// Build the list.
		/// </summary>
		/// <returns>Arrays of object ids to store.</returns>
		internal uint[] GetIdList()
		{
			lock (this.syncRoot)
			{
				var index = 0u;
				var ids = new uint[this.innerCollection.Count];

				foreach (var item in this.innerCollection)
				{
					// Ids follow the set's enumeration order, which is not necessarily insertion
					// order.
					ids[index++] = item.Id;
				}
				return ids;
			}
		}

		private void NotifyItemCollectionItemChanged()
		{
			if (null != this.manager)
			{
				foreach (var type in this.itemTypes)
				{
					this.manager.A(ItemManager.Event.UpdatedValue, type, this.parentItem, Property.None, null);
				}
			}
		}

		/// <summary>
		/// This function is not supported.
		/// </summary>
		/// <param name="item">Item to add to the collection.</param>
		/// <exception cref="NotSupportedException"></exception>
		public void Add(T0 item)
		{
			// Use AddItem instead; it notifies the manager.
			throw new NotSupportedException("T0 A(T0 c)");
		}

		/// <summary>
		/// This function is not supported.
		/// </summary>
		/// <exception cref="NotSupportedException"></exception>
		public void Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Copies all items in the collection to the specified array.
		/// </summary>
		/// <param name="array">The array to copy to.</param>
		/// <param name="arrayIndex">The start index.</param>
		public void CopyTo(T0[] array, int arrayIndex)
		{
			lock (this.syncRoot)
			{
				this.innerCollection.CopyTo(array, arrayIndex);
			}
		}

		/// <summary>
		/// Determines the number of items in the collection.
		/// </summary>
		public int Count
		{
			// Read without the lock, so the value may be stale while another thread is changing
			// the collection.
			get { return this.innerCollection.Count; }
		}

		/// <summary>
		/// Determines whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return true; }
		}

		/// <inheritdoc />
		public IEnumerator<T0> GetEnumerator()
		{
			// Enumeration goes through SafeEnumerator with the same sync object as the other
			// members.
			return new Common.Collection.SafeEnumerator<T0>(this.innerCollection, this.syncRoot);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion
	}
}
