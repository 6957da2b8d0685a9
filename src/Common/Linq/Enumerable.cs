/*
 * Supplies LINQ-style extension methods under Common.Linq. Most bodies are a single call to
 * System.Linq.Enumerable, so its errors apply, such as First on an empty sequence. OrderBy and
 * OrderByDescending instead build an OrderedSequence, whose result only this namespace's ThenBy
 * and ThenByDescending accept. GroupBy groups eagerly through the private ToLookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Linq
{
	/// <summary>
	/// The query operators. Sorting and grouping use this namespace's own OrderedEnumerable and
	/// Lookup; the others hand the work to System.Linq and behave exactly like it, deferred where
	/// it defers.
	/// </summary>
	public static class Enumerable
	{
		/// <summary>
		/// True for an empty source, since no element fails the predicate.
		/// </summary>
		public static bool All<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.All(source, predicate);
		}

		public static IEnumerable<TSource> AsEnumerable<TSource>(this IEnumerable<TSource> source)
		{
			// Returns the same object with no wrapper, so casting back to its real type still
			// works.
			return source;
		}

		public static bool Any<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Any(source);
		}

		public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Any(source, predicate);
		}

		/// <summary>
		/// Throws InvalidCastException when enumeration meets an element that is not a TResult.
		/// </summary>
		public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source)
		{
			return System.Linq.Enumerable.Cast<TResult>(source);
		}

		public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Concat(first, second);
		}

		public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value)
		{
			return System.Linq.Enumerable.Contains(source, value);
		}

		public static int Count<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Count(source);
		}

		public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Count(source, predicate);
		}

		public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Distinct(source);
		}

		/// <summary>
		/// Throws InvalidOperationException when the source is empty; the overload below also
		/// throws when nothing matches.
		/// </summary>
		public static TSource First<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.First(source);
		}

		public static TSource First<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.First(source, predicate);
		}

		/// <summary>
		/// Returns default(TSource), which is null for references and zero for numbers, instead of
		/// throwing when nothing is found.
		/// </summary>
		public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.FirstOrDefault(source);
		}

		public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.FirstOrDefault(source, predicate);
		}

		public static IEnumerable<IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Unlike the delegated operators, this runs at once: source is enumerated and
			// keySelector called here, not when the groups are read.
			return ToLookup(source, keySelector);
		}

		public static TSource Last<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Last(source);
		}

		public static TSource LastOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.LastOrDefault(source, predicate);
		}

		/// <summary>
		/// Max and Min with these non-nullable selectors throw InvalidOperationException on an
		/// empty source.
		/// </summary>
		public static long Max<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		public static double Max<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Max(source, selector);
		}

		public static double Min<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Min(source, selector);
		}

		public static IEnumerable<TResult> OfType<TResult>(this IEnumerable source)
		{
			return System.Linq.Enumerable.OfType<TResult>(source);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// The comparer is passed as null, leaving the choice of key comparison to
			// OrderedSequence.
			return new OrderedSequence<TSource, TKey>(source, keySelector, null, SortDirection.Ascending);
		}

		public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return new OrderedSequence<TSource, TKey>(source, keySelector, null, SortDirection.Descending);
		}

		public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Adds a further key to an existing ordering; false asks for ascending, and the true
			// in ThenByDescending asks for descending.
			return source.CreateOrderedEnumerable(keySelector, null, false);
		}

		public static IOrderedEnumerable<TSource> ThenByDescending<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return source.CreateOrderedEnumerable(keySelector, null, true);
		}

		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Select(source, selector);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TCollection, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector)
		{
			return System.Linq.Enumerable.SelectMany(source, collectionSelector, resultSelector);
		}

		/// <summary>
		/// Single throws unless exactly one element, or one match, exists; SingleOrDefault gives
		/// default for none but still throws for more than one.
		/// </summary>
		public static TSource Single<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Single(source);
		}

		public static TSource Single<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Single(source, predicate);
		}

		public static TSource SingleOrDefault<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.SingleOrDefault(source);
		}

		public static TSource SingleOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.SingleOrDefault(source, predicate);
		}

		public static double Sum(this IEnumerable<double> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static int Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			// System.Linq sums int and long in checked arithmetic, so an overflowing total throws
			// OverflowException rather than wrapping round.
			return System.Linq.Enumerable.Sum(source, selector);
		}

		public static long Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Sum(source, selector);
		}

		public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Sum(source, selector);
		}

		public static double Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Sum(source, selector);
		}

		public static IEnumerable<TSource> TakeLast<TSource>(this IEnumerable<TSource> source, int count)
		{
			// Keeps the last count elements in source order; a count of 0 or less gives an empty
			// sequence.
			return System.Linq.Enumerable.TakeLast(source, count);
		}

		public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source)
		{
			// ToArray and ToList enumerate the source fully at once, giving a copy that later
			// changes to the source do not affect.
			return System.Linq.Enumerable.ToArray(source);
		}

		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToList(source);
		}

		/// <summary>
		/// Items with a null key share one group; group order is not defined.
		/// </summary>
		private static ILookup<TKey, TSource> ToLookup<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Uses the key type's default equality; null keys go to a separate list because
			// Dictionary rejects a null key.
			Dictionary<TKey, List<TSource>> dictionary = new Dictionary<TKey, List<TSource>>();
			List<TSource> nullList = null;
			foreach (TSource element in source)
			{
				TKey key = keySelector(element);
				List<TSource> list;
				// For a value-type TKey this test is always false, so every element goes through
				// the dictionary.
				if (key == null)
				{
					// The null group's list is made only when the first null key turns up, so it
					// stays null when there is none.
					list = nullList ?? (nullList = new List<TSource>());
				}
				else if (!dictionary.TryGetValue(key, out list))
				{
					list = new List<TSource>();
					dictionary.Add(key, list);
				}
				// Elements keep their source order within a group: keys "a", "b", "a" give a list
				// of two items for "a" and one for "b".
				list.Add(element);
			}
			// The dictionary's lists and nullList, which may be null, are handed over as they are.
			return new Lookup<TKey, TSource>(dictionary, nullList);
		}

		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			// Deferred: the predicate runs only as the result is enumerated, and again on every
			// enumeration.
			return System.Linq.Enumerable.Where(source, predicate);
		}
	}
}
