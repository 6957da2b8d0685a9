/*
 * A growable list of Vector2F values stored in one backing array with a separate count, so the
 * array's length is the capacity and only the first _count slots hold items. Every change bumps a
 * version number, which the nested enumerator compares against to detect changes made while it
 * runs. The static ReadOnly, Synchronized and Unique methods return nested subclasses that hold no
 * storage of their own. Each forwards its calls to the list it wraps. Along the way one rejects
 * changes, one takes a lock, and one refuses values already present.
 */
namespace Common.Math
{
    using System;
    using System.Collections;
    using System.Threading;

    [Serializable]
    public class Vector2FArrayList : IVector2FList, IList, ICloneable
    {
        /// <summary>
        /// Capacity used when a zero-length array has to grow, and the size given to the array when
        /// Capacity is set to 0.
        /// </summary>
        private const int _defaultCapacity = 16;
        /// <summary>
        /// Backing store. Slots from _count up to the array's length hold default values, because
        /// removals clear the slots they vacate. Instances built through the private Tag
        /// constructor leave this null and must not reach base members that read it.
        /// </summary>
        private Vector2F[] _array;
        /// <summary>
        /// Number of live items. It stays between 0 and _array.Length, and new items go at this
        /// index.
        /// </summary>
        private int _count;
        /// <summary>
        /// Bumped on every change so enumerators can detect them. Being non-serialized, it comes
        /// back as 0 after deserialization.
        /// </summary>
        [NonSerialized]
        private int _version;

        /// <summary>
        /// Allocates nothing. Only the wrapper subclasses use it, and they read and write through
        /// the list they wrap instead of their own fields.
        /// </summary>
        private Vector2FArrayList(Tag tag)
        {
        }

        /// <summary>
        /// Starts with room for 16 items, so the first 16 Add calls never reallocate.
        /// </summary>
        public Vector2FArrayList()
        {
            this._array = new Vector2F[_defaultCapacity];
        }

        /// <summary>
        /// A capacity of 0 is allowed and gives a zero-length array. The first growth then jumps to
        /// 16, not 1.
        /// </summary>
        public Vector2FArrayList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.a(), capacity, za.bhw.vC());
            }
            this._array = new Vector2F[capacity];
        }

        /// <summary>
        /// Sizes the array to exactly the source's count, so the following AddRange fits without
        /// growing. An empty source leaves a zero-length array, because AddRange returns early.
        /// </summary>
        public Vector2FArrayList(Vector2FArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            this._array = new Vector2F[list.Count];
            this.AddRange(list);
        }

        /// <summary>
        /// Copies the items, not the array reference, so later changes to the passed array do not
        /// show up in this list.
        /// </summary>
        public Vector2FArrayList(Vector2F[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(za.bhw.B());
            }
            this._array = new Vector2F[array.Length];
            this.AddRange(array);
        }

        /// <summary>
        /// Lets AddRange(Vector2FArrayList) read a source list's backing array directly. Wrappers
        /// override it to hand out the wrapped list's array, so copying from a wrapper reads real
        /// data rather than the wrapper's null field.
        /// </summary>
        protected virtual Vector2F[] InnerArray =>
            this._array;

        /// <summary>
        /// Setting a value below Count throws. Setting the current length does nothing. Any other
        /// value reallocates and copies only the live items, so trailing cleared slots are not
        /// carried over.
        /// </summary>
        public virtual int Capacity
        {
            get
            {
                return this._array.Length;
            }
            set
            {
                if (value != this._array.Length)
                {
                    if (value < this._count)
                    {
                        throw new ArgumentOutOfRangeException(za.bhw.f(), value, za.bhw.vc());
                    }
                    // This branch is reached only when Count is 0 and the array is not already
                    // empty. Asking for 0 therefore yields a 16-slot array, not an empty one.
                    if (value == 0)
                    {
                        this._array = new Vector2F[_defaultCapacity];
                    }
                    else
                    {
                        Vector2F[] destinationArray = new Vector2F[value];
                        Array.Copy(this._array, destinationArray, this._count);
                        this._array = destinationArray;
                    }
                }
            }
        }

        public virtual int Count =>
            this._count;

        public virtual bool IsFixedSize =>
            false;

        public virtual bool IsReadOnly =>
            false;

        public virtual bool IsSynchronized =>
            false;

        /// <summary>
        /// The base list allows repeated values. Only the wrapper returned by Unique reports true.
        /// </summary>
        public virtual bool IsUnique =>
            false;

        /// <summary>
        /// Both accessors reject indexes outside 0..Count-1, even when the backing array is larger.
        /// Each set counts as a change and invalidates running enumerators, even if the same value
        /// is written back.
        /// </summary>
        public virtual Vector2F this[int index]
        {
            get
            {
                this.ValidateIndex(index);
                return this._array[index];
            }
            set
            {
                this.ValidateIndex(index);
                this._version += 1;
                this._array[index] = value;
            }
        }

        /// <summary>
        /// Non-generic IList access. The set casts the object to Vector2F, so a value of another
        /// type throws at the cast before any index check.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (Vector2F) value;
            }
        }

        /// <summary>
        /// The list itself is the lock object. Synchronized picks this up, so code that locks the
        /// original list shares a lock with its synchronized wrapper.
        /// </summary>
        public virtual object SyncRoot =>
            this;

        /// <summary>
        /// Grows only when the array is full. For example, a full 16-slot list grows to 32 here.
        /// </summary>
        public virtual int Add(Vector2F value1)
        {
            if (this._count == this._array.Length)
            {
                this.EnsureCapacity(this._count + 1);
            }
            this._version += 1;
            this._array[this._count] = value1;
            // Post-increment returns the old count, which is the index the new item was stored at:
            // adding to a 3-item list returns 2.
            return this._count++;
        }

        int IList.Add(object value1)
        {
            return this.Add((Vector2F) value1);
        }

        /// <summary>
        /// An empty source returns before the version is touched, so enumerators stay valid. The
        /// copy reads the source's InnerArray, so a wrapper can be passed as the source.
        /// </summary>
        public virtual void AddRange(Vector2FArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            if (list.Count == 0)
            {
                return;
            }
            // EnsureCapacity is given the exact total. With 10 items in 16 slots and 40 incoming,
            // doubling to 32 is too small, so the array becomes 50.
            if ((this._count + list.Count) > this._array.Length)
            {
                this.EnsureCapacity(this._count + list.Count);
            }
            this._version += 1;
            Array.Copy(list.InnerArray, 0, this._array, this._count, list.Count);
            this._count += list.Count;
        }

        /// <summary>
        /// Same flow as the list overload, with the array length as the incoming count. An empty
        /// array changes nothing, including the version.
        /// </summary>
        public virtual void AddRange(Vector2F[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(za.bhw.B());
            }
            if (array.Length == 0)
            {
                return;
            }
            if ((this._count + array.Length) > this._array.Length)
            {
                this.EnsureCapacity(this._count + array.Length);
            }
            this._version += 1;
            Array.Copy(array, 0, this._array, this._count, array.Length);
            this._count += array.Length;
        }

        /// <summary>
        /// Searches only the live items with the default comparer for Vector2F. The result is
        /// meaningful only if the list is sorted in that same order. A miss returns the bitwise
        /// complement of the insertion point, as Array.BinarySearch does.
        /// </summary>
        public virtual int BinarySearch(Vector2F value1)
        {
            return Array.BinarySearch<Vector2F>(this._array, 0, this._count, value1);
        }

        /// <summary>
        /// An empty list is left untouched and keeps its version. Otherwise the used slots are
        /// zeroed and the capacity is kept.
        /// </summary>
        public virtual void Clear()
        {
            if (this._count != 0)
            {
                this._version += 1;
                Array.Clear(this._array, 0, this._count);
                this._count = 0;
            }
        }

        /// <summary>
        /// The copy's capacity is exactly the current count, and it carries over the version. The
        /// clone is a separate list, so changes to either are not seen by the other.
        /// </summary>
        public virtual object Clone()
        {
            Vector2FArrayList list = new Vector2FArrayList(this._count) {
                _count = this._count,
                _version = this._version
            };
            Array.Copy(this._array, 0, list._array, 0, this._count);
            return list;
        }

        /// <summary>
        /// Non-virtual, but it goes through the virtual IndexOf, so wrappers answer it from the
        /// list they wrap.
        /// </summary>
        public bool Contains(Vector2F value1)
        {
            return (this.IndexOf(value1) >= 0);
        }

        bool IList.Contains(object value1)
        {
            return this.Contains((Vector2F) value1);
        }

        /// <summary>
        /// Validates as if copying to index 0 and then copies the live items. Slots of the target
        /// beyond Count are left as they were.
        /// </summary>
        public virtual void CopyTo(Vector2F[] array)
        {
            this.CheckTargetArray(array, 0);
            Array.Copy(this._array, array, this._count);
        }

        public virtual void CopyTo(Vector2F[] array, int arrayIndex)
        {
            this.CheckTargetArray(array, arrayIndex);
            Array.Copy(this._array, 0, array, arrayIndex, this._count);
        }

        /// <summary>
        /// Validation accepts any one-dimensional Array. The cast that follows then throws if the
        /// target is not a Vector2F[].
        /// </summary>
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            this.CheckTargetArray(array, arrayIndex);
            this.CopyTo((Vector2F[]) array, arrayIndex);
        }

        /// <summary>
        /// The enumerator captures the current version. Any later change to this list makes its
        /// MoveNext, Current and Reset throw.
        /// </summary>
        public virtual IVector2FEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator) this.GetEnumerator();
        }

        /// <summary>
        /// Linear scan of the live items only, using Vector2F's equality. It returns the first
        /// match or -1, so with repeated values only the earliest index is found.
        /// </summary>
        public virtual int IndexOf(Vector2F value1)
        {
            return Array.IndexOf<Vector2F>(this._array, value1, 0, this._count);
        }

        int IList.IndexOf(object value1)
        {
            return this.IndexOf((Vector2F) value1);
        }

        /// <summary>
        /// An index equal to Count is accepted and appends. Anything above Count, or below 0,
        /// throws before capacity or version are touched.
        /// </summary>
        public virtual void Insert(int index, Vector2F value1)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
            }
            if (index > this._count)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vd());
            }
            if (this._count == this._array.Length)
            {
                this.EnsureCapacity(this._count + 1);
            }
            this._version += 1;
            if (index < this._count)
            {
                // Shifts the tail right by one to open the slot. For 3 items and index 1, items 1
                // and 2 move to slots 2 and 3. Array.Copy handles the overlapping ranges
                // correctly.
                Array.Copy(this._array, index, this._array, index + 1, this._count - index);
            }
            this._array[index] = value1;
            this._count++;
        }

        void IList.Insert(int index, object value1)
        {
            this.Insert(index, (Vector2F) value1);
        }

        /// <summary>
        /// Wraps the given list without copying it. Changes made through the original remain
        /// visible through the read-only view.
        /// </summary>
        public static Vector2FArrayList ReadOnly(Vector2FArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            return new ReadOnlyList(list);
        }

        /// <summary>
        /// Removes only the first equal item and does nothing when none is found. A repeated value
        /// leaves its later copies in place.
        /// </summary>
        public virtual void Remove(Vector2F value1)
        {
            int index = this.IndexOf(value1);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        void IList.Remove(object value1)
        {
            this.Remove((Vector2F) value1);
        }

        /// <summary>
        /// Validates the index first, so an empty list throws here.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            this.ValidateIndex(index);
            this._version += 1;
            // The count is decreased before the comparison. Removing the last item therefore skips
            // the shift. Removing index 1 of 4 sets the count to 3 and moves items 2 and 3 down
            // one slot.
            if (index < --this._count)
            {
                Array.Copy(this._array, index + 1, this._array, index, this._count - index);
            }
            // Clears the slot that has just fallen outside the live range, keeping the rule that
            // unused slots hold defaults.
            this._array[this._count] = default(Vector2F);
        }

        /// <summary>
        /// Checks index, count and that the range ends within Count, in that order. A count of 0
        /// with a valid index changes nothing and keeps the version.
        /// </summary>
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
            }
            if ((index + count) > this._count)
            {
                throw new ArgumentException(za.bhw.vE());
            }
            if (count != 0)
            {
                this._version += 1;
                // Example: 5 items, index 1, count 2. The count drops to 3, the 2 items at slots 3
                // and 4 move to slots 1 and 2, and slots 3 and 4 are then cleared.
                this._count -= count;
                if (index < this._count)
                {
                    Array.Copy(this._array, index + count, this._array, index, this._count - index);
                }
                Array.Clear(this._array, this._count, count);
            }
        }

        /// <summary>
        /// Reverses only the live items. Fewer than two items leaves the version unchanged.
        /// </summary>
        public virtual void Reverse()
        {
            if (this._count > 1)
            {
                this._version += 1;
                Array.Reverse(this._array, 0, this._count);
            }
        }

        public virtual void Reverse(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
            }
            if ((index + count) > this._count)
            {
                throw new ArgumentException(za.bhw.vE());
            }
            // Ranges of one item are valid but skipped, so they do not bump the version.
            if ((count > 1) && (this._count > 1))
            {
                this._version += 1;
                Array.Reverse(this._array, index, count);
            }
        }

        /// <summary>
        /// Uses the default comparer for Vector2F over the live items only. This is the ordering
        /// BinarySearch() expects.
        /// </summary>
        public virtual void Sort()
        {
            if (this._count > 1)
            {
                this._version += 1;
                Array.Sort<Vector2F>(this._array, 0, this._count);
            }
        }

        /// <summary>
        /// The comparer is passed to Array.Sort, where null means the default comparison. Lists
        /// with fewer than two items return before the comparer is used.
        /// </summary>
        public virtual void Sort(IComparer comparer)
        {
            if (this._count > 1)
            {
                this._version += 1;
                Array.Sort(this._array, 0, this._count, comparer);
            }
        }

        /// <summary>
        /// Same range checks as RemoveRange. Only the slots from index to index+count-1 are
        /// reordered.
        /// </summary>
        public virtual void Sort(int index, int count, IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
            }
            if ((index + count) > this._count)
            {
                throw new ArgumentException(za.bhw.vE());
            }
            if ((count > 1) && (this._count > 1))
            {
                this._version += 1;
                Array.Sort(this._array, index, count, comparer);
            }
        }

        /// <summary>
        /// The wrapper locks on the given list's SyncRoot, which for a plain list is the list
        /// itself.
        /// </summary>
        public static Vector2FArrayList Synchronized(Vector2FArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            return new SyncList(list);
        }

        /// <summary>
        /// Returns a new array sized exactly to Count, which is empty for an empty list, and not
        /// the backing array.
        /// </summary>
        public virtual Vector2F[] ToArray()
        {
            Vector2F[] destinationArray = new Vector2F[this._count];
            Array.Copy(this._array, destinationArray, this._count);
            return destinationArray;
        }

        /// <summary>
        /// Goes through the Capacity setter. A list holding items is shrunk to exactly Count, but
        /// an empty list ends up with 16 slots, as that setter gives for 0.
        /// </summary>
        public virtual void TrimToSize()
        {
            this.Capacity = this._count;
        }

        /// <summary>
        /// Rejects a list that already holds a repeated value before wrapping it.
        /// </summary>
        public static Vector2FArrayList Unique(Vector2FArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            // Walks from the end and asks whether each item's first occurrence lies earlier. For
            // [a, b, a] the check at i = 2 finds a at index 0 and throws. The cost grows with the
            // square of Count.
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list.IndexOf(list[i]) < i)
                {
                    throw new ArgumentException(za.bhw.A(), za.bhw.ve());
                }
            }
            return new UniqueList(list);
        }

        /// <summary>
        /// Used by the enumerator's Current. It fails both before the first MoveNext, when the
        /// index is -1, and after MoveNext has returned false.
        /// </summary>
        private void CheckEnumIndex(int index)
        {
            if ((index < 0) || (index >= this._count))
            {
                throw new InvalidOperationException(za.bhw.vF());
            }
        }

        /// <summary>
        /// Compares an enumerator's captured version with the live one. Any mutating call made
        /// since the enumerator was created makes them differ.
        /// </summary>
        private void CheckEnumVersion(int version)
        {
            if (version != this._version)
            {
                throw new InvalidOperationException(za.bhw.vf());
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order: null, more than one dimension, negative index, index
        /// at or past the end, then too little room from arrayIndex for Count items.
        /// </summary>
        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(za.bhw.B());
            }
            if (array.Rank > 1)
            {
                throw new ArgumentException(za.bhw.vG(), za.bhw.B());
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.b(), arrayIndex, za.bhw.vC());
            }
            if (arrayIndex >= array.Length)
            {
                throw new ArgumentException(za.bhw.vg(), za.bhw.b());
            }
            // Example: 5 items into a 10-slot array need arrayIndex 5 or less, since 10 - 6 leaves
            // only 4 slots.
            if (this._count > (array.Length - arrayIndex))
            {
                throw new ArgumentException(za.bhw.vH(), za.bhw.B());
            }
        }

        /// <summary>
        /// Doubles the current length, or uses 16 when the length is 0, and takes minimum instead
        /// if doubling is not enough. The Capacity setter then does the reallocation and copy.
        /// </summary>
        private void EnsureCapacity(int minimum)
        {
            int length = (this._array.Length != 0) ? (this._array.Length * 2) : _defaultCapacity;
            if (length < minimum)
            {
                length = minimum;
            }
            this.Capacity = length;
        }

        /// <summary>
        /// Bounds are 0..Count-1, not the backing array's length, so slots past Count cannot be
        /// read or written.
        /// </summary>
        private void ValidateIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
            }
            if (index >= this._count)
            {
                throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vh());
            }
        }

        /// <summary>
        /// Forward-only cursor over a list. Its position starts at -1 and becomes valid only after
        /// the first MoveNext that returns true.
        /// </summary>
        [Serializable]
        private sealed class Enumerator : IVector2FEnumerator, IEnumerator
        {
            private readonly Vector2FArrayList _collection;
            private readonly int _version;
            /// <summary>
            /// Position of the current item. It goes past the last index once MoveNext returns
            /// false.
            /// </summary>
            private int _index;

            internal Enumerator(Vector2FArrayList list)
            {
                this._collection = list;
                this._version = list._version;
                this._index = -1;
            }

            /// <summary>
            /// Checks the position before the version, so reading Current before MoveNext throws
            /// even on an unchanged list. The item is read through the list's indexer.
            /// </summary>
            public Vector2F Current
            {
                get
                {
                    this._collection.CheckEnumIndex(this._index);
                    this._collection.CheckEnumVersion(this._version);
                    return this._collection[this._index];
                }
            }

            object IEnumerator.Current =>
                this.Current;

            /// <summary>
            /// The version is checked before advancing, so a change made since creation throws here
            /// instead of returning false.
            /// </summary>
            public bool MoveNext()
            {
                this._collection.CheckEnumVersion(this._version);
                this._index++;
                return (this._index < this._collection.Count);
            }

            /// <summary>
            /// Rewinds to before the first item. A list changed since creation still throws, and
            /// Reset does not pick up the new version.
            /// </summary>
            public void Reset()
            {
                this._collection.CheckEnumVersion(this._version);
                this._index = -1;
            }
        }

        /// <summary>
        /// Read-only view over another list. Reads are forwarded, and every member that would
        /// change the items or the capacity throws NotSupportedException.
        /// </summary>
        [Serializable]
        private sealed class ReadOnlyList : Vector2FArrayList
        {
            private Vector2FArrayList _collection;

            internal ReadOnlyList(Vector2FArrayList list) : base(Tag.Default)
            {
                this._collection = list;
            }

            /// <summary>
            /// Forwarded so that AddRange on another list can copy from this view.
            /// </summary>
            protected override Vector2F[] InnerArray =>
                this._collection.InnerArray;

            public override int Capacity
            {
                get
                {
                    return this._collection.Capacity;
                }
                set
                {
                    throw new NotSupportedException(za.bhw.yh());
                }
            }

            public override int Count =>
                this._collection.Count;

            /// <summary>
            /// Reports a fixed size even though the wrapped list can still change size through its
            /// own reference.
            /// </summary>
            public override bool IsFixedSize =>
                true;

            public override bool IsReadOnly =>
                true;

            public override bool IsSynchronized =>
                this._collection.IsSynchronized;

            public override bool IsUnique =>
                this._collection.IsUnique;

            public override Vector2F this[int index]
            {
                get
                {
                    return this._collection[index];
                }
                set
                {
                    throw new NotSupportedException(za.bhw.yh());
                }
            }

            public override object SyncRoot =>
                this._collection.SyncRoot;

            public override int Add(Vector2F value)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void AddRange(Vector2FArrayList list)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void AddRange(Vector2F[] array)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override int BinarySearch(Vector2F value)
            {
                return this._collection.BinarySearch(value);
            }

            public override void Clear()
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            /// <summary>
            /// Clones the wrapped list and wraps the copy, so the result is also read-only and does
            /// not share storage with the source.
            /// </summary>
            public override object Clone()
            {
                return new ReadOnlyList((Vector2FArrayList) this._collection.Clone());
            }

            public override void CopyTo(Vector2F[] array)
            {
                this._collection.CopyTo(array);
            }

            public override void CopyTo(Vector2F[] array, int arrayIndex)
            {
                this._collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Returns the wrapped list's own enumerator, so changes made through the original list
            /// invalidate it.
            /// </summary>
            public override IVector2FEnumerator GetEnumerator()
            {
                return this._collection.GetEnumerator();
            }

            public override int IndexOf(Vector2F value)
            {
                return this._collection.IndexOf(value);
            }

            public override void Insert(int index, Vector2F value)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Remove(Vector2F value)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Reverse()
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Reverse(int index, int count)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Sort()
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Sort(IComparer comparer)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override Vector2F[] ToArray()
            {
                return this._collection.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException(za.bhw.yh());
            }
        }

        /// <summary>
        /// Wrapper that holds a lock on a shared root object for each forwarded call, using
        /// Monitor.Enter and Exit in try/finally so the lock is released even when the call throws.
        /// </summary>
        [Serializable]
        private sealed class SyncList : Vector2FArrayList
        {
            private Vector2FArrayList _collection;
            /// <summary>
            /// Lock object taken from the wrapped list when the wrapper is built. The wrapper and
            /// any code locking the same object serialize against each other.
            /// </summary>
            private object _root;

            internal SyncList(Vector2FArrayList list) : base(Tag.Default)
            {
                this._root = list.SyncRoot;
                this._collection = list;
            }

            /// <summary>
            /// Hands out the wrapped array under the lock, but callers use it after the lock is
            /// released.
            /// </summary>
            protected override Vector2F[] InnerArray
            {
                get
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        return this._collection.InnerArray;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            public override int Capacity
            {
                get
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        return this._collection.Capacity;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                set
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        this._collection.Capacity = value;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            public override int Count
            {
                get
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        return this._collection.Count;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// These flag properties are forwarded without taking the lock.
            /// </summary>
            public override bool IsFixedSize =>
                this._collection.IsFixedSize;

            public override bool IsReadOnly =>
                this._collection.IsReadOnly;

            public override bool IsSynchronized =>
                true;

            public override bool IsUnique =>
                this._collection.IsUnique;

            public override Vector2F this[int index]
            {
                get
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        return this._collection[index];
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                set
                {
                    object syncRoot = this.SyncRoot;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        this._collection[index] = value;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Returns the captured root, not the wrapper, so nested locking by callers uses the
            /// same object the wrapper locks.
            /// </summary>
            public override object SyncRoot =>
                this._root;

            public override int Add(Vector2F value1)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return this._collection.Add(value1);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void AddRange(Vector2FArrayList list)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.AddRange(list);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void AddRange(Vector2F[] array)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.AddRange(array);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override int BinarySearch(Vector2F value1)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return this._collection.BinarySearch(value1);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Clear()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Clear();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// The copy is wrapped in a new SyncList whose root is the clone's own SyncRoot. It
            /// does not share a lock with the original.
            /// </summary>
            public override object Clone()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return new SyncList((Vector2FArrayList) this._collection.Clone());
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void CopyTo(Vector2F[] array)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.CopyTo(array);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void CopyTo(Vector2F[] array, int arrayIndex)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.CopyTo(array, arrayIndex);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// The lock covers only creating the enumerator. Stepping through it afterwards runs
            /// without the lock, and a change from another thread makes its next call throw.
            /// </summary>
            public override IVector2FEnumerator GetEnumerator()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return this._collection.GetEnumerator();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override int IndexOf(Vector2F value1)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return this._collection.IndexOf(value1);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Insert(int index, Vector2F value1)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Insert(index, value1);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Remove(Vector2F value1)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Remove(value1);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void RemoveAt(int index)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.RemoveAt(index);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.RemoveRange(index, count);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Reverse()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Reverse();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Reverse(int index, int count)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Reverse(index, count);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Sort()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Sort();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Sort(IComparer comparer)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Sort(comparer);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.Sort(index, count, comparer);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override Vector2F[] ToArray()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    return this._collection.ToArray();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public override void TrimToSize()
            {
                object syncRoot = this.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this._collection.TrimToSize();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Wrapper that refuses any value already in the wrapped list. Only changes made through it
        /// are checked, so writes through the original reference can still add repeats. Sort,
        /// Reverse and the removals cannot create repeats and are forwarded unchecked.
        /// </summary>
        [Serializable]
        private sealed class UniqueList : Vector2FArrayList
        {
            private Vector2FArrayList _collection;

            internal UniqueList(Vector2FArrayList list) : base(Tag.Default)
            {
                this._collection = list;
            }

            protected override Vector2F[] InnerArray =>
                this._collection.InnerArray;

            public override int Capacity
            {
                get
                {
                    return this._collection.Capacity;
                }
                set
                {
                    this._collection.Capacity = value;
                }
            }

            public override int Count =>
                this._collection.Count;

            public override bool IsFixedSize =>
                this._collection.IsFixedSize;

            public override bool IsReadOnly =>
                this._collection.IsReadOnly;

            public override bool IsSynchronized =>
                this._collection.IsSynchronized;

            public override bool IsUnique =>
                true;

            /// <summary>
            /// The set allows writing a value that already sits at the same index, and rejects one
            /// found anywhere else.
            /// </summary>
            public override Vector2F this[int index]
            {
                get
                {
                    return this._collection[index];
                }
                set
                {
                    this.CheckUnique(index, value);
                    this._collection[index] = value;
                }
            }

            public override object SyncRoot =>
                this._collection.SyncRoot;

            public override int Add(Vector2F value1)
            {
                this.CheckUnique(value1);
                return this._collection.Add(value1);
            }

            /// <summary>
            /// Checks every incoming item before adding any, so a rejected call leaves the wrapped
            /// list unchanged.
            /// </summary>
            public override void AddRange(Vector2FArrayList list)
            {
                int index = 0;
                IVector2FEnumerator enumerator = list.GetEnumerator();
                try
                {
                    Vector2F incoming;
                    while (enumerator.MoveNext())
                    {
                        incoming = enumerator.Current;
                        this.CheckUnique(incoming);
                        // Catches repeats within the incoming list itself. For incoming [p, q, p],
                        // the third item's first index is 0, which is below its position 2, so the
                        // call throws.
                        if (list.IndexOf(incoming) < index++)
                        {
                            throw new NotSupportedException(za.bhw.yI());
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                this._collection.AddRange(list);
            }

            /// <summary>
            /// Same all-or-nothing checking as the list overload, over an array.
            /// </summary>
            public override void AddRange(Vector2F[] array)
            {
                foreach (Vector2F incoming in array)
                {
                    this.CheckUnique(incoming);
                    // An item whose first and last positions in the incoming array differ occurs
                    // more than once there.
                    if (Array.IndexOf(array, incoming) != Array.LastIndexOf(array, incoming))
                    {
                        throw new NotSupportedException(za.bhw.yI());
                    }
                }
                this._collection.AddRange(array);
            }

            public override int BinarySearch(Vector2F value1)
            {
                return this._collection.BinarySearch(value1);
            }

            public override void Clear()
            {
                this._collection.Clear();
            }

            public override object Clone()
            {
                return new UniqueList((Vector2FArrayList) this._collection.Clone());
            }

            public override void CopyTo(Vector2F[] array)
            {
                this._collection.CopyTo(array);
            }

            public override void CopyTo(Vector2F[] array, int arrayIndex)
            {
                this._collection.CopyTo(array, arrayIndex);
            }

            public override IVector2FEnumerator GetEnumerator()
            {
                return this._collection.GetEnumerator();
            }

            public override int IndexOf(Vector2F value1)
            {
                return this._collection.IndexOf(value1);
            }

            public override void Insert(int index, Vector2F value1)
            {
                this.CheckUnique(value1);
                this._collection.Insert(index, value1);
            }

            public override void Remove(Vector2F value1)
            {
                this._collection.Remove(value1);
            }

            public override void RemoveAt(int index)
            {
                this._collection.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                this._collection.RemoveRange(index, count);
            }

            public override void Reverse()
            {
                this._collection.Reverse();
            }

            public override void Reverse(int index, int count)
            {
                this._collection.Reverse(index, count);
            }

            public override void Sort()
            {
                this._collection.Sort();
            }

            public override void Sort(IComparer comparer)
            {
                this._collection.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                this._collection.Sort(index, count, comparer);
            }

            public override Vector2F[] ToArray()
            {
                return this._collection.ToArray();
            }

            public override void TrimToSize()
            {
                this._collection.TrimToSize();
            }

            /// <summary>
            /// Goes through this wrapper's IndexOf, which searches the wrapped list's live items.
            /// </summary>
            private void CheckUnique(Vector2F value)
            {
                if (this.IndexOf(value) >= 0)
                {
                    throw new NotSupportedException(za.bhw.yI());
                }
            }

            /// <summary>
            /// Finding the value at the very index being overwritten is allowed, because the write
            /// keeps the list free of repeats.
            /// </summary>
            private void CheckUnique(int index, Vector2F value)
            {
                int matchIndex = this.IndexOf(value);
                if ((matchIndex >= 0) && (matchIndex != index))
                {
                    throw new NotSupportedException(za.bhw.yI());
                }
            }
        }

        /// <summary>
        /// Its only role is to select the private constructor that allocates no array for the
        /// wrappers.
        /// </summary>
        private enum Tag
        {
            Default
        }
    }
}
