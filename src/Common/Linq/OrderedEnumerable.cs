/*
 * Supports OrderBy/ThenBy-style sorting: an ordered sequence keeps the unsorted source and sorts
 * it only when enumerated, and again on every enumeration. Each further key becomes a new
 * OrderedSequence that points back to its parent. CreateContext climbs that chain to build the
 * comparison chain, with the primary key outermost and later keys as tie-breakers.
 */
using System;
using System.Collections.Generic;

namespace Common.Linq
{
    internal abstract class OrderedEnumerable<TElement> : IOrderedEnumerable<TElement>
    {
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            return Sort(source).GetEnumerator();
        }

        public abstract SortContext<TElement> CreateContext(SortContext<TElement> current);

        protected abstract IEnumerable<TElement> Sort(IEnumerable<TElement> source);

        private IEnumerable<TElement> source;

        protected OrderedEnumerable(IEnumerable<TElement> source)
        {
            this.source = source;
        }

        public IOrderedEnumerable<TElement> CreateOrderedEnumerable<Key>(Func<TElement, Key> keySelector, IComparer<Key> comparer, bool descending)
        {
            // Passes the original source, not a sorted result, so the new sequence sorts the raw
            // elements with the whole key chain in one pass.
            return new OrderedSequence<TElement, Key>(this, this.source, keySelector, comparer, descending ? SortDirection.Descending : SortDirection.Ascending);
        }
    }

    internal class OrderedSequence<TElement, Key> : OrderedEnumerable<TElement>
    {
        private readonly OrderedEnumerable<TElement> parent;
        private readonly Func<TElement, Key> selector;
        private readonly IComparer<Key> comparer;
        private readonly SortDirection direction;

        internal OrderedSequence(IEnumerable<TElement> source, Func<TElement, Key> selector, IComparer<Key> comparer, SortDirection direction)
            : base(source)
        {
            this.selector = selector;
            this.comparer = comparer == null ? Comparer<Key>.Default : comparer;
            this.direction = direction;
        }

        internal OrderedSequence(OrderedEnumerable<TElement> parent, IEnumerable<TElement> source, Func<TElement, Key> selector, IComparer<Key> comparer, SortDirection direction)
            : this(source, selector, comparer, direction)
        {
            this.parent = parent;
        }

        public override SortContext<TElement> CreateContext(SortContext<TElement> current)
        {
            SortContext<TElement> context = new SortSequenceContext<TElement, Key>(selector, comparer, direction, current);

            // Example for key A, then key B: B builds its context with no child, then A wraps it
            // as its child, so A's keys decide first and B's keys only break A's ties.
            return parent != null ? parent.CreateContext(context) : context;
        }

        protected override IEnumerable<TElement> Sort(IEnumerable<TElement> source)
        {
            return QuickSort<TElement>.Sort(source, CreateContext(null));
        }
    }
}
