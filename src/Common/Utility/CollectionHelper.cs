/*
 * Extension helpers for a few collection types: position queries on a Stack, joining any sequence
 * into a string, prepending to an array and removing matching nodes from a LinkedList. Each method
 * works only on its arguments and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace Common.Utility
{
    public static class CollectionHelper
	{
		/// <summary>
		/// Stack.ToArray lists items in pop order, so index 0 is the top, and true means the match
		/// has an entry below it. With A, B, C pushed, the array is [C, B, A]: Next(B) finds i = 1
		/// &lt; 2 and returns true, and Next(A) finds i = 2 and returns false.
		/// </summary>
		public static bool? Next<T>(this Stack<T> stack, T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			// A single-entry stack answers false without checking whether that entry equals value.
			if (1 == stack.Count)
				return false;

			if (0 < stack.Count)
			{
				T[] array = stack.ToArray();

				for (int i = 0, length = array.Length; i < length; i++)
				{
					if (array[i].Equals(value))
					{
						return (i < array.Length - 1);
					}
				}
			}

			// Reached for an empty stack or when no entry equals value.
			return null;
		}

		/// <summary>
		/// Returns a boolean index to determine if there is a previous stack entry left if the supplied value.
		/// </summary>
		/// <returns>True, if there is a previous entry or False if there is not. Null if nothing was found.</returns>
		public static bool? Previous<T>(this Stack<T> stack, T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (1 == stack.Count)
				return false;

			if (0 < stack.Count)
			{
				T[] array = stack.ToArray();

				for (int i = 0, length = array.Length; i < length; i++)
				{
					if (array[i].Equals(value))
					{
						// True means the match has an entry above it, pushed later; the top entry
						// (i = 0) gives false.
						return (i > 0);
					}
				}
			}

			return null;
		}

		public static string Join(this System.Collections.IEnumerable seq, string separator)
		{
			StringBuilder stringBuilder = new StringBuilder();
			
			bool first = true;

			// Elements go through StringBuilder.Append(object), so each is written with its
			// ToString. A null element adds nothing but still gets a separator, and an empty
			// sequence yields "". For example, 1, 2, 3 with ", " gives "1, 2, 3".
			foreach (var value in seq)
			{
				if (!first)
				{
					stringBuilder.Append(separator);
				}

				stringBuilder.Append(value);
				first = false;
			}

			return stringBuilder.ToString();
		}
		
		public static T[] Prepend<T>(this T[] bytes, params T[] prepends)
		{
			// The prepends come first and the original elements follow, so [3, 4].Prepend(1, 2)
			// yields [1, 2, 3, 4]; with no prepends the result is a fresh copy.
			T[] result = new T[prepends.Length + bytes.Length];
			prepends.CopyTo(result, 0);
			Array.Copy(bytes, 0, result, prepends.Length, bytes.Length);

			return result;
		}
		
		/// <summary>
		/// Removes all elements that match the conditions defined by the specified predicate.
		/// </summary>
		/// <typeparam name="T"> The type of elements in the System.Collections.Generic.LinkedList. </typeparam>
		/// <param name="items">The System.Collections.Generic.LinkedList from which to remove elements.</param>
		/// <param name="predicate">The System.Predicate delegate that defines the conditions of the elements to remove.</param>
		/// <returns>The number of elements removed from the System.Collections.Generic.LinkedList.</returns>
		public static int RemoveAll<T>(this LinkedList<T> items, Predicate<T> predicate)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (predicate == null)
			{
				throw new ArgumentNullException("predicate");
			}

			int removed = 0;

			for (LinkedListNode<T> current = items.First, next; current != null; current = next)
			{
				// next is read before any removal because LinkedList.Remove detaches the node and
				// clears its Next, which would end the walk early.
				next = current.Next;

				if (predicate(current.Value))
				{
					items.Remove(current);
					removed++;
				}
			}

			return removed;
		}
    }
}
