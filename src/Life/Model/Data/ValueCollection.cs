/*
 * Holds a collection of values that belongs to a RootItem and reports each content change to the
 * owner's item manager as an UpdatedValue event. Mutations and lookups share one lock object, and
 * enumeration goes through SafeEnumerator, which receives that same lock. MovedToIfChanged returns
 * a snapshot only when the contents differ from a given list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.Collection;
using Common.Linq;

namespace Life.Model.Data
{
	internal sealed class ValueCollection<T> : ICollection<T>, IEnumerable<T>, IEnumerable
	{
		private readonly RootItem parentItem;

		private readonly Type parentType;

		private readonly ICollection<T> innerCollection = new EnhancedHashSet<T>();

		private readonly object syncRoot = new object();

		public int Count => innerCollection.Count;

		public bool IsReadOnly => false;

		/// <summary>
		/// Initial values are added without taking the lock and without sending a notification.
		/// </summary>
		public ValueCollection(RootItem parentItem, IEnumerable<T> values = null)
		{
			this.parentItem = parentItem;
			parentType = parentItem.GetType();
			if (values != null)
			{
				foreach (T value in values)
				{
					innerCollection.Add(value);
				}
			}
		}

		private void NotifySubscribers()
		{
			// No event is raised while the owner has no manager.
			if (((EntityItemBase)parentItem).Manager != null)
			{
				((EntityItemBase)parentItem).Manager.A(ItemManager.Event.UpdatedValue, parentType, parentItem, Property.None, null);
			}
		}

		/// <summary>
		/// Returns null when both sides are empty, or when the counts match and each side contains
		/// every element of the other. Otherwise it returns a new list copy. For inner {a,b}, the
		/// list [b,a] gives null, while [a] gives [a,b].
		/// </summary>
		internal List<T> MovedToIfChanged(List<T> otherList)
		{
			if (otherList.Count == 0 && innerCollection.Count == 0)
			{
				return null;
			}
			List<T> result;
			lock (syncRoot)
			{
				result = innerCollection.ToList();
			}
			if (result.Count == otherList.Count && result.TrueForAll(new Predicate<T>(otherList.Contains)) && otherList.TrueForAll(new Predicate<T>(result.Contains)))
			{
				return null;
			}
			return result;
		}

		public void Add(T item)
		{
			lock (syncRoot)
			{
				innerCollection.Add(item);
				// Subscribers are notified while the lock is still held. The notification is sent
				// on every call, whether or not the add changed the contents.
				NotifySubscribers();
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			lock (syncRoot)
			{
				foreach (T item in items)
				{
					innerCollection.Add(item);
				}
				// The whole batch raises one notification, and it is raised even when items is
				// empty.
				NotifySubscribers();
			}
		}

		public void Clear()
		{
			lock (syncRoot)
			{
				// An empty collection is left alone and raises no event.
				if (0 < innerCollection.Count)
				{
					innerCollection.Clear();
					NotifySubscribers();
				}
			}
		}

		public void CopyTo(T[] array, int index)
		{
			lock (syncRoot)
			{
				innerCollection.CopyTo(array, index);
			}
		}

		public bool Contains(T item)
		{
			lock (syncRoot)
			{
				return innerCollection.Contains(item);
			}
		}

		public bool Remove(T item)
		{
			lock (syncRoot)
			{
				// A notification is sent only when an item was actually removed.
				if (innerCollection.Remove(item))
				{
					NotifySubscribers();
					return true;
				}
				return false;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new SafeEnumerator<T>(innerCollection, syncRoot);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
