/*
 * Local versions of the LINQ grouping and ordering interfaces; CreateOrderedEnumerable is how
 * ThenBy adds another key with its own comparer and direction.
 */
using System;
using System.Collections.Generic;

namespace Common.Linq
{
	public interface IGrouping<TKey, TElement> : IEnumerable<TElement>
	{
		TKey Key { get; }
	}

	public interface ILookup<TKey, TElement> : IEnumerable<IGrouping<TKey, TElement>>
	{
	}

	public interface IOrderedEnumerable<TElement> : IEnumerable<TElement>
	{
		IOrderedEnumerable<TElement> CreateOrderedEnumerable<TKey>(Func<TElement, TKey> keySelector, IComparer<TKey> comparer, bool descending);
	}
}
