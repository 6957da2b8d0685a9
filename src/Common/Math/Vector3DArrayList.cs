/*
 * Stores Vector3D values in a growable array, of which only the first _count slots are in use. Its
 * list operations shift, copy, sort and search only that used prefix. Every change bumps a version
 * counter, and each enumerator compares the counter it captured against it, so iterating after a
 * change throws. Three private subclasses wrap an existing list instead of holding their own
 * array: one rejects changes, one takes a shared lock around each forwarded call, and one refuses
 * values already present. The static ReadOnly, Synchronized and Unique methods build these
 * wrappers, and each keeps a reference to the given list rather than a copy.
 */
namespace Common.Math
{
    using System;
    using System.Collections;

    /// <summary>
    /// Keeps 0 &lt;= _count &lt;= _array.Length. Slots at and after _count are reset to defaults by
    /// Clear, RemoveAt and RemoveRange, and the indexer only reaches the used prefix.
    /// </summary>
    [Serializable]
    public class Vector3DArrayList : IVector3DList, IList, ICloneable
    {
        /// <summary>
        /// Reading gives the array length, not the number of items. Setting it reallocates the
        /// array and copies the used prefix, and a value below Count throws.
        /// </summary>
        public virtual int Capacity
        {
            get =>
                this._array.Length;

            set
            {
                // Setting the current length is a no-op, so no reallocation happens.
                if (value == this._array.Length)
                {
                    return;
                }
                if (value < this._count)
                {
                    throw new ArgumentOutOfRangeException(za.bhw.f(), value, za.bhw.vc());
                }
                // Zero becomes a fresh array of the default 16 slots rather than an empty one.
                // Values below Count have already thrown, so this case is only reached when the
                // list is empty. Example: an empty list with 16 slots set to 0 gets a new 16-slot
                // array.
                if (value == 0)
                {
                    this._array = new Vector3D[_defaultCapacity];
                    return;
                }
                Vector3D[] newArray = new Vector3D[value];
                // Copies only the _count used slots; the remaining new slots keep their default
                // values.
                Array.Copy(this._array, newArray, this._count);
                this._array = newArray;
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
        /// False for a plain list; only the Unique wrapper reports true.
        /// </summary>
        public virtual bool IsUnique =>
            false;

        /// <summary>
        /// Both accessors check the index against Count, not Capacity, so unused slots can't be
        /// read or written. Setting counts as a change and invalidates running enumerators, even
        /// when the same value is written.
        /// </summary>
        public virtual Vector3D this[int index]
        {
            get
            {
                this.CheckIndex(index);
                return this._array[index];
            }
            set
            {
                this.CheckIndex(index);
                this._version++;
                this._array[index] = value;
            }
        }

        /// <summary>
        /// Casts the object to Vector3D, so a value of another type throws InvalidCastException.
        /// </summary>
        object IList.this[int index]
        {
            get =>
                this[index];

            set =>
                this[index] = (Vector3D)value;
        }

        /// <summary>
        /// The list itself is the lock object. Synchronized takes this value, so that wrappers of
        /// the same list share one lock.
        /// </summary>
        public virtual object SyncRoot =>
            this;

        /// <summary>
        /// Gives AddRange and subclasses direct access to the backing array, including unused slots
        /// past Count. Wrappers forward it to the list they wrap.
        /// </summary>
        protected virtual Vector3D[] InnerArray =>
            this._array;

        /// <summary>
        /// Used only by the wrapper subclasses through Tag.Default. It allocates no array, so a
        /// wrapper's own _array stays null and its own _count stays zero, and its overridden
        /// members work on the wrapped list instead.
        /// </summary>
        private Vector3DArrayList(Tag dummy)
        {
        }

        public Vector3DArrayList()
        {
            // A new empty list starts with 16 slots.
            this._array = new Vector3D[_defaultCapacity];
        }

        /// <summary>
        /// Zero is allowed and gives an empty backing array; the first Add then grows it to 16
        /// through EnsureCapacity.
        /// </summary>
        public Vector3DArrayList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException(za.bhw.a(), capacity, za.bhw.vC());
            }
            this._array = new Vector3D[capacity];
        }

        public Vector3DArrayList(Vector3DArrayList c)
        {
            if (c == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            // The array is sized to exactly the source's count, so the AddRange that follows never
            // needs to grow it. An empty source gives a zero-length array.
            this._array = new Vector3D[c.Count];
            this.AddRange(c);
        }

        public Vector3DArrayList(Vector3D[] a)
        {
            if (a == null)
            {
                throw new ArgumentNullException(za.bhw.B());
            }
            // Sized to the source length, so AddRange fills it exactly without growing.
            this._array = new Vector3D[a.Length];
            this.AddRange(a);
        }

        /// <summary>
        /// Returns a wrapper over the same list rather than a copy, so changes made through the
        /// original reference remain visible through it.
        /// </summary>
        public static Vector3DArrayList ReadOnly(Vector3DArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            return new ReadOnlyList(list);
        }

        /// <summary>
        /// Unlike CheckIndex, this throws InvalidOperationException. The enumerator uses it so that
        /// reading Current before the first MoveNext (index -1) or after the last one (index ==
        /// Count) is reported as a state error.
        /// </summary>
        private void CheckRange(int index)
        {
            if (index < 0 || index >= this._count)
            {
                throw new InvalidOperationException(za.bhw.vF());
            }
        }

        /// <summary>
        /// Every mutating method increments _version, so any mismatch with the version an
        /// enumerator captured means the list changed during enumeration.
        /// </summary>
        private void ValidateEnumVersion(int version)
        {
            if (version != this._version)
            {
                throw new InvalidOperationException(za.bhw.vf());
            }
        }

        /// <summary>
        /// Grows only when full, then writes to the first free slot and returns that slot's index.
        /// Example: with Count 16 and 16 slots, EnsureCapacity(17) doubles the array to 32. The
        /// value then goes to index 16, 16 is returned and Count becomes 17.
        /// </summary>
        public virtual int Add(Vector3D value)
        {
            if (this._count == this._array.Length)
            {
                this.EnsureCapacity(this._count + 1);
            }
            this._version++;
            this._array[this._count] = value;
            // The post-increment returns the index the value was stored at, before Count grows.
            return this._count++;
        }

        int IList.Add(object value) =>
            this.Add((Vector3D)value);

        /// <summary>
        /// Appends all items of c in one block copy from its backing array. An empty c changes
        /// nothing, not even the version.
        /// </summary>
        public virtual void AddRange(Vector3DArrayList c)
        {
            if (c == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            if (c.Count != 0)
            {
                if ((this._count + c.Count) > this._array.Length)
                {
                    this.EnsureCapacity(this._count + c.Count);
                }
                this._version++;
                // Only the first c.Count slots of c's backing array are copied, so spare capacity
                // in c is never taken. For a wrapper, InnerArray gives the wrapped list's array.
                Array.Copy(c.InnerArray, 0, this._array, this._count, c.Count);
                this._count += c.Count;
            }
        }

        /// <summary>
        /// Same steps as the list overload, copying straight from the given array; an empty array
        /// changes nothing.
        /// </summary>
        public virtual void AddRange(Vector3D[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException(za.bhw.B());
            }
            if (array.Length != 0)
            {
                if ((this._count + array.Length) > this._array.Length)
                {
                    this.EnsureCapacity(this._count + array.Length);
                }
                this._version++;
                Array.Copy(array, 0, this._array, this._count, array.Length);
                this._count += array.Length;
            }
        }

        /// <summary>
        /// Searches only the used prefix with the default comparer of Vector3D, and that prefix
        /// must already be sorted by that order. As with Array.BinarySearch, a miss returns the
        /// bitwise complement of the index where the value would go.
        /// </summary>
        public virtual int BinarySearch(Vector3D value) =>
            Array.BinarySearch<Vector3D>(this._array, 0, this._count, value);

        /// <summary>
        /// Resets only the used slots to default and keeps the capacity. An empty list is left
        /// untouched, so its version does not change.
        /// </summary>
        public virtual void Clear()
        {
            if (this._count != 0)
            {
                this._version++;
                Array.Clear(this._array, 0, this._count);
                this._count = 0;
            }
        }

        /// <summary>
        /// Builds a new list whose capacity equals Count (a zero-length array when empty), copies
        /// the used slots and carries the version over.
        /// </summary>
        public virtual object Clone()
        {
            Vector3DArrayList copy = new Vector3DArrayList(this._count);
            Array.Copy(this._array, 0, copy._array, 0, this._count);
            copy._count = this._count;
            copy._version = this._version;
            return copy;
        }

        /// <summary>
        /// Relies on IndexOf, which the wrappers override, so it works on wrapped lists even though
        /// Contains itself is not virtual.
        /// </summary>
        public bool Contains(Vector3D item) =>
            (this.IndexOf(item) >= 0);

        bool IList.Contains(object value) =>
            this.Contains((Vector3D)value);

        /// <summary>
        /// CheckTargetArray rejects a null, multi-dimensional, empty or too-short target before
        /// anything is written.
        /// </summary>
        public virtual void CopyTo(Vector3D[] array)
        {
            this.CheckTargetArray(array, 0);
            Array.Copy(this._array, array, this._count);
        }

        public virtual void CopyTo(Vector3D[] array, int arrayIndex)
        {
            this.CheckTargetArray(array, arrayIndex);
            Array.Copy(this._array, 0, array, arrayIndex, this._count);
        }

        /// <summary>
        /// After the shared checks, the array is cast to Vector3D[], so an array of any other
        /// element type throws InvalidCastException.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            this.CheckTargetArray(array, index);
            this.CopyTo((Vector3D[])array, index);
        }

        /// <summary>
        /// The enumerator captures the current version; any change afterwards makes its MoveNext,
        /// Reset and Current throw.
        /// </summary>
        public virtual IVector3DEnumerator GetEnumerator() =>
            new Enumerator(this);

        /// <summary>
        /// The cast works because Enumerator also implements the non-generic IEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() =>
            (IEnumerator)this.GetEnumerator();

        /// <summary>
        /// Uses the default equality of Vector3D over the used prefix only, returning the first
        /// matching index or -1.
        /// </summary>
        public virtual int IndexOf(Vector3D value) =>
            Array.IndexOf<Vector3D>(this._array, value, 0, this._count);

        int IList.IndexOf(object value) =>
            this.IndexOf((Vector3D)value);

        /// <summary>
        /// The index may equal Count, which appends; anything above that throws. Example: with
        /// Count 3, Insert(1, v) shifts items 1 and 2 up to 2 and 3, writes v at 1, and Count
        /// becomes 4.
        /// </summary>
        public virtual void Insert(int index, Vector3D value)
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
            this._version++;
            // Skipped when appending, since nothing sits at or after index. Array.Copy handles the
            // overlapping source and target ranges.
            if (index < this._count)
            {
                Array.Copy(this._array, index, this._array, index + 1, this._count - index);
            }
            this._array[index] = value;
            this._count++;
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (Vector3D)value);
        }

        /// <summary>
        /// Removes only the first occurrence; a value not in the list is ignored without error.
        /// </summary>
        public virtual void Remove(Vector3D obj)
        {
            int index = this.IndexOf(obj);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        void IList.Remove(object value)
        {
            this.Remove((Vector3D)value);
        }

        /// <summary>
        /// Count is decremented before the shift, so the new Count both bounds the copy and points
        /// at the vacated last slot. Example: with Count 5, RemoveAt(1) makes Count 4, moves items
        /// 2..4 down to 1..3 and resets slot 4.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            this.CheckIndex(index);
            this._version++;
            // When the removed item was the last one, nothing follows it and no shift is needed.
            if (index < --this._count)
            {
                Array.Copy(this._array, index + 1, this._array, index, this._count - index);
            }
            // Resets the now unused slot to a default-constructed Vector3D.
            Vector3D vectord = new Vector3D();
            this._array[this._count] = vectord;
        }

        /// <summary>
        /// index + count may equal Count, which removes through the end. Example: with Count 10,
        /// RemoveRange(2, 3) makes Count 7, moves the 5 items at 5..9 down to 2..6, then clears
        /// slots 7..9.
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
            // A zero count changes nothing and leaves the version alone.
            if (count != 0)
            {
                this._version++;
                this._count -= count;
                // Skipped when the range ran to the end, since no items follow it.
                if (index < this._count)
                {
                    Array.Copy(this._array, index + count, this._array, index, this._count - index);
                }
                // Clears the count slots that now lie past the end.
                Array.Clear(this._array, this._count, count);
            }
        }

        /// <summary>
        /// Lists of zero or one item are left as they are, without a version change.
        /// </summary>
        public virtual void Reverse()
        {
            if (this._count > 1)
            {
                this._version++;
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
            // Reversing fewer than two items has no effect, so the version is only bumped when
            // something can move.
            if ((count > 1) && (this._count > 1))
            {
                this._version++;
                Array.Reverse(this._array, index, count);
            }
        }

        /// <summary>
        /// Uses the default comparer of Vector3D over the used prefix only. Array.Sort is not
        /// stable, so equal items may change order.
        /// </summary>
        public virtual void Sort()
        {
            if (this._count > 1)
            {
                this._version++;
                Array.Sort<Vector3D>(this._array, 0, this._count);
            }
        }

        /// <summary>
        /// Takes a non-generic IComparer. As with Array.Sort, a null comparer falls back to each
        /// element's own IComparable comparison.
        /// </summary>
        public virtual void Sort(IComparer comparer)
        {
            if (this._count > 1)
            {
                this._version++;
                Array.Sort(this._array, 0, this._count, comparer);
            }
        }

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
                this._version++;
                Array.Sort(this._array, index, count, comparer);
            }
        }

        /// <summary>
        /// Like ReadOnly, this wraps the given list without copying; the wrapper locks on the
        /// list's SyncRoot.
        /// </summary>
        public static Vector3DArrayList Synchronized(Vector3DArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            return new SyncList(list);
        }

        /// <summary>
        /// Returns a new array exactly Count long, so spare slots are never exposed.
        /// </summary>
        public virtual Vector3D[] ToArray()
        {
            Vector3D[] array = new Vector3D[this._count];
            Array.Copy(this._array, array, this._count);
            return array;
        }

        /// <summary>
        /// Setting Capacity to Count shrinks the array to fit. An empty list is the exception: it
        /// gets a fresh 16-slot array through the zero case of the Capacity setter, unless its
        /// array is already empty.
        /// </summary>
        public virtual void TrimToSize()
        {
            this.Capacity = this._count;
        }

        /// <summary>
        /// Checks the existing items once before wrapping and throws ArgumentException if any value
        /// occurs twice. The check takes time quadratic in Count.
        /// </summary>
        public static Vector3DArrayList Unique(Vector3DArrayList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(za.bhw.A());
            }
            // Walks from the end: if an item's first occurrence lies before its own position, it
            // is a duplicate. Index 0 is skipped because nothing can come before it. Example: for
            // [A, B, A], checking index 2 finds A at index 0 and throws.
            for (int index = list.Count - 1; index > 0; index--)
            {
                if (list.IndexOf(list[index]) < index)
                {
                    throw new ArgumentException(za.bhw.A(), za.bhw.ve());
                }
            }
            return new UniqueList(list);
        }

        /// <summary>
        /// Shared checks for every CopyTo overload, run in order: null, rank, negative index, index
        /// past the end, then room for all items.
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
            // An index equal to the length is rejected even when there is nothing to copy, so an
            // empty target array always throws.
            if (arrayIndex >= array.Length)
            {
                throw new ArgumentException(za.bhw.vg(), za.bhw.b());
            }
            // The room from arrayIndex to the end must hold all Count items. Example: a 10-slot
            // array with arrayIndex 4 has room for 6 items.
            if (this._count > (array.Length - arrayIndex))
            {
                throw new ArgumentException(za.bhw.vH(), za.bhw.B());
            }
        }

        /// <summary>
        /// Grows to the larger of double the current length (16 if the array is empty) and min.
        /// Example: with 16 slots holding 10 items and 40 more being added, doubling gives 32,
        /// which is below 50, so 50 is used.
        /// </summary>
        private void EnsureCapacity(int min)
        {
            int newCapacity = (this._array.Length == 0) ? _defaultCapacity : (this._array.Length * 2);
            if (newCapacity < min)
            {
                newCapacity = min;
            }
            this.Capacity = newCapacity;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for negative indexes and for indexes at or past
        /// Count.
        /// </summary>
        private void CheckIndex(int index)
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
        /// Default number of slots, 16, used for new lists and for growing an empty array.
        /// </summary>
        private const int _defaultCapacity = 0x10;
        private Vector3D[] _array;
        /// <summary>
        /// Number of used slots at the front of _array.
        /// </summary>
        private int _count;
        /// <summary>
        /// Not serialized, so a deserialized list starts again from version 0.
        /// </summary>
        [NonSerialized]
        private int _version;

        /// <summary>
        /// Walks the list by index through the indexer and fails fast when the list's version
        /// differs from the one captured at creation.
        /// </summary>
        [Serializable]
        private sealed class Enumerator : IVector3DEnumerator, IEnumerator
        {
            public Vector3D Current
            {
                get
                {
                    // The range check comes first, so reading Current before MoveNext or after the
                    // end throws InvalidOperationException rather than the indexer's
                    // ArgumentOutOfRangeException.
                    this._collection.CheckRange(this._index);
                    this._collection.ValidateEnumVersion(this._version);
                    return this._collection[this._index];
                }
            }

            object IEnumerator.Current =>
                this.Current;

            internal Enumerator(Vector3DArrayList list)
            {
                this._collection = list;
                this._version = list._version;
                // Starts before the first item, so MoveNext must be called before Current.
                this._index = -1;
            }

            /// <summary>
            /// Checks the version before advancing, so a change made since the last call is caught.
            /// Once past the end, each further call still increments the index and returns false.
            /// </summary>
            public bool MoveNext()
            {
                this._collection.ValidateEnumVersion(this._version);
                return (++this._index < this._collection.Count);
            }

            /// <summary>
            /// Throws if the list changed, so a reset cannot revive an enumerator over a modified
            /// list.
            /// </summary>
            public void Reset()
            {
                this._collection.ValidateEnumVersion(this._version);
                this._index = -1;
            }

            private readonly Vector3DArrayList _collection;
            private readonly int _version;
            private int _index;
        }

        /// <summary>
        /// Forwards every read to the wrapped list, and each member that would change it throws
        /// NotSupportedException. The wrapped list can still be changed through other references.
        /// </summary>
        [Serializable]
        private sealed class ReadOnlyList : Vector3DArrayList
        {
            public override int Capacity
            {
                get =>
                    this._collection.Capacity;

                set
                {
                    throw new NotSupportedException(za.bhw.yh());
                }
            }

            public override int Count =>
                this._collection.Count;

            /// <summary>
            /// Reports a fixed size as well as read-only, because Add, Insert and Remove all throw.
            /// </summary>
            public override bool IsFixedSize =>
                true;

            public override bool IsReadOnly =>
                true;

            public override bool IsSynchronized =>
                this._collection.IsSynchronized;

            public override bool IsUnique =>
                this._collection.IsUnique;

            public override Vector3D this[int index]
            {
                get =>
                    this._collection[index];
                set
                {
                    throw new NotSupportedException(za.bhw.yh());
                }
            }

            public override object SyncRoot =>
                this._collection.SyncRoot;

            protected override Vector3D[] InnerArray =>
                this._collection.InnerArray;

            internal ReadOnlyList(Vector3DArrayList list) : base(Tag.Default)
            {
                this._collection = list;
            }

            public override int Add(Vector3D value)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void AddRange(Vector3DArrayList c)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void AddRange(Vector3D[] array)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override int BinarySearch(Vector3D value) =>
                this._collection.BinarySearch(value);

            public override void Clear()
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            /// <summary>
            /// Clones the wrapped list and wraps the copy, so the clone is read-only and no longer
            /// tied to the original list.
            /// </summary>
            public override object Clone() =>
                new ReadOnlyList((Vector3DArrayList)this._collection.Clone());

            public override void CopyTo(Vector3D[] array)
            {
                this._collection.CopyTo(array);
            }

            public override void CopyTo(Vector3D[] array, int arrayIndex)
            {
                this._collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Returns the wrapped list's enumerator, so its version checks follow changes made to
            /// the wrapped list.
            /// </summary>
            public override IVector3DEnumerator GetEnumerator() =>
                this._collection.GetEnumerator();

            public override int IndexOf(Vector3D value) =>
                this._collection.IndexOf(value);

            public override void Insert(int index, Vector3D value)
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            public override void Remove(Vector3D obj)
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

            public override Vector3D[] ToArray() =>
                this._collection.ToArray();

            public override void TrimToSize()
            {
                throw new NotSupportedException(za.bhw.yh());
            }

            private Vector3DArrayList _collection;
        }

        /// <summary>
        /// Runs each forwarded call inside a lock on the wrapped list's SyncRoot. The flag
        /// properties are read without taking it.
        /// </summary>
        [Serializable]
        private sealed class SyncList : Vector3DArrayList
        {
            public override int Capacity
            {
                get
                {
                    lock (this._root)
                    {
                        return this._collection.Capacity;
                    }
                }
                set
                {
                    lock (this._root)
                    {
                        this._collection.Capacity = value;
                    }
                }
            }

            public override int Count
            {
                get
                {
                    lock (this._root)
                    {
                        return this._collection.Count;
                    }
                }
            }

            public override bool IsFixedSize =>
                this._collection.IsFixedSize;

            public override bool IsReadOnly =>
                this._collection.IsReadOnly;

            public override bool IsSynchronized =>
                true;

            public override bool IsUnique =>
                this._collection.IsUnique;

            public override Vector3D this[int index]
            {
                get
                {
                    lock (this._root)
                    {
                        return this._collection[index];
                    }
                }
                set
                {
                    lock (this._root)
                    {
                        this._collection[index] = value;
                    }
                }
            }

            /// <summary>
            /// Hands out the shared lock object, so callers can hold it across several calls, such
            /// as a whole enumeration.
            /// </summary>
            public override object SyncRoot =>
                this._root;

            protected override Vector3D[] InnerArray
            {
                get
                {
                    lock (this._root)
                    {
                        return this._collection.InnerArray;
                    }
                }
            }

            internal SyncList(Vector3DArrayList list) : base(Tag.Default)
            {
                // Taking the wrapped list's SyncRoot rather than the list itself means that
                // wrapping a SyncList again still locks the same object as the first wrapper.
                this._root = list.SyncRoot;
                this._collection = list;
            }

            public override int Add(Vector3D value)
            {
                lock (this._root)
                {
                    return this._collection.Add(value);
                }
            }

            public override void AddRange(Vector3DArrayList c)
            {
                lock (this._root)
                {
                    this._collection.AddRange(c);
                }
            }

            public override void AddRange(Vector3D[] array)
            {
                lock (this._root)
                {
                    this._collection.AddRange(array);
                }
            }

            public override int BinarySearch(Vector3D value)
            {
                lock (this._root)
                {
                    return this._collection.BinarySearch(value);
                }
            }

            public override void Clear()
            {
                lock (this._root)
                {
                    this._collection.Clear();
                }
            }

            public override object Clone()
            {
                lock (this._root)
                {
                    // The clone wraps its own copy, whose SyncRoot is a new object, so it no
                    // longer shares a lock with this wrapper.
                    return new SyncList((Vector3DArrayList)this._collection.Clone());
                }
            }

            public override void CopyTo(Vector3D[] array)
            {
                lock (this._root)
                {
                    this._collection.CopyTo(array);
                }
            }

            public override void CopyTo(Vector3D[] array, int arrayIndex)
            {
                lock (this._root)
                {
                    this._collection.CopyTo(array, arrayIndex);
                }
            }

            /// <summary>
            /// The lock covers only creating the enumerator. MoveNext and Current run unlocked, so
            /// an iteration that must not race with writers has to hold SyncRoot itself.
            /// </summary>
            public override IVector3DEnumerator GetEnumerator()
            {
                lock (this._root)
                {
                    return this._collection.GetEnumerator();
                }
            }

            public override int IndexOf(Vector3D value)
            {
                lock (this._root)
                {
                    return this._collection.IndexOf(value);
                }
            }

            public override void Insert(int index, Vector3D value)
            {
                lock (this._root)
                {
                    this._collection.Insert(index, value);
                }
            }

            public override void Remove(Vector3D obj)
            {
                lock (this._root)
                {
                    this._collection.Remove(obj);
                }
            }

            public override void RemoveAt(int index)
            {
                lock (this._root)
                {
                    this._collection.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                lock (this._root)
                {
                    this._collection.RemoveRange(index, count);
                }
            }

            public override void Reverse()
            {
                lock (this._root)
                {
                    this._collection.Reverse();
                }
            }

            public override void Reverse(int index, int count)
            {
                lock (this._root)
                {
                    this._collection.Reverse(index, count);
                }
            }

            public override void Sort()
            {
                lock (this._root)
                {
                    this._collection.Sort();
                }
            }

            public override void Sort(IComparer comparer)
            {
                lock (this._root)
                {
                    this._collection.Sort(comparer);
                }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                lock (this._root)
                {
                    this._collection.Sort(index, count, comparer);
                }
            }

            public override Vector3D[] ToArray()
            {
                lock (this._root)
                {
                    return this._collection.ToArray();
                }
            }

            public override void TrimToSize()
            {
                lock (this._root)
                {
                    this._collection.TrimToSize();
                }
            }

            private Vector3DArrayList _collection;
            private object _root;
        }

        /// <summary>
        /// Exists only to select the private constructor that the wrapper subclasses chain to.
        /// </summary>
        private enum Tag
        {
            Default
        }

        /// <summary>
        /// Forwards to the wrapped list and checks each value being added, inserted or written
        /// against its current contents, throwing NotSupportedException on a duplicate. Removing
        /// and reordering forward without checks, since they cannot create duplicates.
        /// </summary>
        [Serializable]
        private sealed class UniqueList : Vector3DArrayList
        {
            public override int Capacity
            {
                get =>
                    this._collection.Capacity;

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

            public override Vector3D this[int index]
            {
                get =>
                    this._collection[index];
                set
                {
                    // Writing a value that already sits at the same index is allowed; it only
                    // fails if the value is found at another index.
                    this.Validate(index, value);
                    this._collection[index] = value;
                }
            }

            public override object SyncRoot =>
                this._collection.SyncRoot;

            protected override Vector3D[] InnerArray =>
                this._collection.InnerArray;

            internal UniqueList(Vector3DArrayList list) : base(Tag.Default)
            {
                this._collection = list;
            }

            public override int Add(Vector3D value)
            {
                this.Validate(value);
                return this._collection.Add(value);
            }

            /// <summary>
            /// Every item of c must be absent from this list and occur only once within c. All
            /// items are checked before any is added, so a failure leaves the list unchanged.
            /// </summary>
            public override void AddRange(Vector3DArrayList c)
            {
                int index = 0;
                foreach (Vector3D vectord in c)
                {
                    this.Validate(vectord);
                    // c.IndexOf gives the first occurrence; if that lies before the current
                    // position, the item is a repeat. Example: for c = [A, B, A], the third item
                    // has IndexOf 0, which is less than 2, so it throws.
                    if (c.IndexOf(vectord) < index++)
                    {
                        throw new NotSupportedException(za.bhw.yI());
                    }
                }
                this._collection.AddRange(c);
            }

            public override void AddRange(Vector3D[] array)
            {
                foreach (Vector3D vectord in array)
                {
                    this.Validate(vectord);
                    // The first and last occurrences differ only when the value appears more than
                    // once in the array.
                    if (Array.IndexOf(array, vectord) != Array.LastIndexOf(array, vectord))
                    {
                        throw new NotSupportedException(za.bhw.yI());
                    }
                }
                this._collection.AddRange(array);
            }

            public override int BinarySearch(Vector3D value) =>
                this._collection.BinarySearch(value);

            public override void Clear()
            {
                this._collection.Clear();
            }

            /// <summary>
            /// The clone wraps a copy of the wrapped list and is itself a unique wrapper.
            /// </summary>
            public override object Clone() =>
                new UniqueList((Vector3DArrayList)this._collection.Clone());

            public override void CopyTo(Vector3D[] array)
            {
                this._collection.CopyTo(array);
            }

            public override void CopyTo(Vector3D[] array, int arrayIndex)
            {
                this._collection.CopyTo(array, arrayIndex);
            }

            public override IVector3DEnumerator GetEnumerator() =>
                this._collection.GetEnumerator();

            public override int IndexOf(Vector3D value) =>
                this._collection.IndexOf(value);

            /// <summary>
            /// Only checks for duplicates; index bounds are left to the wrapped list's Insert.
            /// </summary>
            public override void Insert(int index, Vector3D value)
            {
                this.Validate(value);
                this._collection.Insert(index, value);
            }

            public override void Remove(Vector3D obj)
            {
                this._collection.Remove(obj);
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

            public override Vector3D[] ToArray() =>
                this._collection.ToArray();

            public override void TrimToSize()
            {
                this._collection.TrimToSize();
            }

            /// <summary>
            /// Rejects a value already present anywhere in the wrapped list, found by a linear
            /// IndexOf search.
            /// </summary>
            private void Validate(Vector3D v)
            {
                if (this._collection.IndexOf(v) >= 0)
                {
                    throw new NotSupportedException(za.bhw.yI());
                }
            }

            /// <summary>
            /// Variant for the indexer setter, which ignores a match at the slot being overwritten.
            /// </summary>
            private void Validate(int index, Vector3D v)
            {
                int existingIndex = this._collection.IndexOf(v);
                if ((existingIndex >= 0) && (existingIndex != index))
                {
                    throw new NotSupportedException(za.bhw.yI());
                }
            }

            private Vector3DArrayList _collection;
        }
    }
}
