/*
 * HashSet<T> subclass that adds no members; each constructor hands its argument to the matching
 * HashSet<T> constructor.
 */
using System;
using System.Collections.Generic;

namespace Common.Collection
{
	public class EnhancedHashSet<T> : HashSet<T>
	{
		public EnhancedHashSet()
		{
		}

		public EnhancedHashSet(int capacity) : base(capacity)
		{
		}

		public EnhancedHashSet(IEnumerable<T> collection) : base(collection)
		{
		}
	}
}
