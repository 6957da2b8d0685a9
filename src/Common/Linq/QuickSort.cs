/*
 * Sorts by ordering an array of element positions rather than the elements themselves. The source
 * is copied to an array, each context level caches its key for every element once in Initialize,
 * and Array.Sort orders the index array using the context as an IComparer<int>. Elements are then
 * yielded in the sorted index order. Because Sort is an iterator, none of this runs until
 * enumeration begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Linq
{
    internal abstract class SortContext<T> : IComparer<int>
    {
        protected SortDirection direction;
        protected SortContext<T> child_context;

        protected SortContext(SortDirection direction, SortContext<T> child_context)
        {
            this.direction = direction;
            this.child_context = child_context;
        }

        public abstract void Initialize(T[] elements);

        public abstract int Compare(int first, int second);
    }

    internal class QuickSort<T>
    {
        internal QuickSort(IEnumerable<T> source, SortContext<T> context)
        {
            elements = Enumerable.ToArray(source);
            indexes = CreateIndexArray(elements.Length);
            this.context = context;
        }

        private static int[] CreateIndexArray(int size)
        {
            int[] indexes = new int[size];

            for (int i = 0; i < size; i++)
            {
                indexes[i] = i;
            }

            return indexes;
        }

        private void PerformSort()
        {
            // With zero or one element no comparisons are needed, so keys are never computed.
            if (elements.Length <= 1) return;

            context.Initialize(elements);

            Array.Sort(indexes, context);
        }

        public static IEnumerable<T> Sort(IEnumerable<T> source, SortContext<T> context)
        {
            QuickSort<T> sorter = new QuickSort<T>(source, context);

            sorter.PerformSort();

            for (int i = 0; i < sorter.elements.Length; i++)
            {
                yield return sorter.elements[sorter.indexes[i]];
            }
        }

        private T[] elements;
        private int[] indexes;
        private SortContext<T> context;
    }

    internal class SortSequenceContext<T, U> : SortContext<T>
    {
        private readonly Func<T, U> selector;
        private readonly IComparer<U> comparer;
        private U[] keys;

        public SortSequenceContext(Func<T, U> selector, IComparer<U> comparer, SortDirection direction, SortContext<T> child_context)
            : base(direction, child_context)
        {
            this.selector = selector;
            this.comparer = comparer;
        }

        public override void Initialize(T[] elements)
        {
            // Initializes the tie-breaking level first. Every level computes keys for all
            // elements, so each selector runs once per element.
            if (child_context != null)
            {
                child_context.Initialize(elements);
            }

            keys = new U[elements.Length];

            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = selector(elements[i]);
            }
        }

        public override int Compare(int first, int second)
        {
            int result = comparer.Compare(keys[first], keys[second]);

            // Ties go to the next key. At the last level the original positions decide, which
            // keeps equal elements in source order even though Array.Sort by itself is not stable.
            if (result == 0)
            {
                if (child_context != null)
                {
                    return child_context.Compare(first, second);
                }

                // For descending order this gives second - first, which is then negated, so both
                // directions put the lower index first: positions 2 and 5 give 3, then -3.
                result = direction == SortDirection.Descending ? second - first : first - second;
            }

            return direction == SortDirection.Descending ? -result : result;
        }
    }
}
