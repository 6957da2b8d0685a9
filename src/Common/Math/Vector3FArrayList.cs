/*
 * Keeps Vector3F values in a growable array with list operations: _array holds the live elements
 * in slots 0 to _count-1, and the slots past them stay at their default value. Calls that change
 * the contents bump _version, and the nested Enumerator compares its saved copy with it, so
 * iteration fails once the list has changed. Three private subclasses wrap another list through
 * the Tag constructor, so they keep no buffer of their own. ReadOnlyList forwards reads and throws
 * on writes, SyncList runs each call under a lock on the wrapped list's SyncRoot, and UniqueList
 * refuses values already present. Each wrapper holds a reference to the wrapped list, so it sees
 * later changes made directly on that list.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
 
namespace Common.Math
{
	/// A List of Vector3F
	[Serializable()]
    public class Vector3FArrayList : IVector3FList
    {
		/// <summary>
		/// Used as the size of the first buffer when EnsureCapacity grows an empty buffer, and as
		/// the size allocated when Capacity is set to 0.
		/// </summary>
		private const int _defaultCapacity = 16;
		
		/// <summary>
		/// Backing buffer whose length is Capacity. Wrapper instances built through the Tag
		/// constructor leave it null and read the wrapped list's buffer through InnerArray instead.
		/// </summary>
		private Vector3F[] _array;

		/// <summary>
		/// Number of live elements. Only indexes below it are readable, even though the buffer may
		/// be longer.
		/// </summary>
		private int _count;
		/// <summary>
		/// Because the version is not serialized, a deserialized list restarts at 0. Enumerators
		/// compare against it, and any call that changes the contents increments it.
		/// </summary>
		[NonSerialized]
		private int _version;

		
        /// <summary>
        /// Its only role is to give the wrapper subclasses a distinct constructor signature to
        /// call.
        /// </summary>
        private enum Tag
        {
            Default,
        }

        
        /// <summary>
        /// Leaves _array null and _count zero, so a wrapper keeps no storage of its own and routes
        /// the members it overrides to its wrapped list.
        /// </summary>
        private Vector3FArrayList(Tag _) { }


		
		/// Initializes a new instance of the <see cref='Common.Math.Vector3FArrayList'/> class.
		public Vector3FArrayList()
		{
			_array = new Vector3F[_defaultCapacity];
		}

        
		/// Initializes a new instance of the <see cref='Common.Math.Vector3FArrayList'/> class.
		public Vector3FArrayList(int capacity)
		{
			// A capacity of 0 is accepted and gives an empty buffer. The first Add then calls
			// EnsureCapacity, which grows the buffer to 16.
			if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity", capacity, null);

			_array = new Vector3F[capacity];
		}

        
		/// Initializes a new instance of the <see cref='Common.Math.Vector3FArrayList'/> class.
		public Vector3FArrayList(Vector3FArrayList value)
		{
			if (value == null)
                throw new ArgumentNullException("value");

			// The buffer is sized exactly to the source count, so AddRange never has to grow it.
			// For an empty source the length is 0 and AddRange returns early.
			this._array = new Vector3F[value.Count];

			// AddRange copies from value.InnerArray. When value is a wrapper, this reads straight
			// from the buffer of the list it wraps.
			this.AddRange(value);
		}

		
		/// Initializes a new instance of the <see cref='Common.Math.Vector3FArrayList'/> class.
		public Vector3FArrayList(Vector3F[] value)
		{
			if (value == null)
                throw new ArgumentNullException("value");

			// The buffer is sized to the array length, so the copy fits without growth. An empty
			// array leaves a zero-length buffer.
			this._array = new Vector3F[value.Length];

			this.AddRange(value);
		}


        
		/// Gets the underlying buffer for the Vector3FArrayList.
		protected virtual Vector3F[] InnerArray
		{
			// AddRange(Vector3FArrayList) copies directly from this buffer. Wrappers override it
			// to return the wrapped list's buffer, because their own _array is null.
			get { return _array; }
		}

		
		/// Gets or sets the number of elements the <see cref='Common.Math.Vector3FArrayList'/> can contain.
        public virtual int Capacity
		{
			get { return _array.Length; }
			// The setter rejects values below _count, returns early when the size is unchanged,
			// and otherwise reallocates. Setting the capacity never changes _version.
			set
			{
				if (value == _array.Length)
					return;

				if (value < _count)
					throw new ArgumentOutOfRangeException("Capacity", value, null);

				// Zero is turned into a fresh 16-slot buffer rather than an empty one. For
				// example, on an empty list with capacity 16, setting 0 passes both checks (0 !=
				// 16 and 0 is not below 0), so a new 16-slot array replaces the old one. On a list
				// whose capacity is already 0, the early return applies instead.
				if (value == 0)
				{
					_array = new Vector3F[_defaultCapacity];
				}
				else
				{
					// Only the first _count slots are copied. Every slot past them in the new
					// buffer starts at default.
					Vector3F[] temp = new Vector3F[value];

					Array.Copy(_array, temp, _count);
					_array = temp;
				}
			}
		}

		
        public virtual int Count
		{
			get { return _count; }
		}

		
        public virtual bool IsFixedSize
		{
			get { return false; }
		}

        
        public virtual bool IsReadOnly
        {
			get { return false; }
		}

	
		public virtual bool IsSynchronized
		{
			get { return false; }
		}

        
		/// Gets a value indicating whether the collection is a duplicate free List.
        public virtual bool IsUnique
        {
            get { return false; }
        }

        
		/// Gets or sets the element at the specified index.
		[IndexerName("Item")]
        public virtual Vector3F this[int index]
		{
			get
			{
				// The index must lie in [0, _count), not [0, Capacity). Spare buffer slots past
				// _count cannot be read or written here.
				ValidateIndex(index); // throws

				return _array[index];
			}
			set
			{
				ValidateIndex(index); // throws

                // A write counts as a change even when it stores an equal value, so any open
                // enumerator throws on its next use.
                ++_version;
				_array[index] = value;
			}
		}

        /// <summary>
        /// The non-generic indexer casts the object, so a value of another type throws
        /// InvalidCastException before any index check.
        /// </summary>
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (Vector3F)value; }
        }


		
		/// Gets an object that can be used to syncheonize access to the 'Common.Math.Vector3FArrayList'.
		public virtual object SyncRoot
		{
            // A plain list is its own lock object. SyncList captures this value, and the other
            // wrappers pass through the SyncRoot of the list they wrap.
            get { return this; }
		}


		
		/// Adds the specified value to the 'Common.Math.Vector3FArrayList'.
		public virtual int Add(Vector3F value)
		{
			// The buffer grows only when it is full. For example, with count 16 and length 16,
			// EnsureCapacity(17) doubles the buffer to 32.
			if (_count == _array.Length)
                EnsureCapacity(_count + 1);

            ++_version;
			_array[_count] = value;
			// The post-increment returns the old count, which is the new element's index. A list
			// holding 3 elements returns 3 and then holds 4.
			return _count++;
		}

        int IList.Add(object value)
        {
            return this.Add((Vector3F)value);
        }


		
		/// Adds the elements of a another VectorList to the current Vector3FArrayList.
		public virtual void AddRange(Vector3FArrayList value)
		{
			if (value == null)
                throw new ArgumentNullException("value");

            // An empty source returns before _version changes, so open enumerators stay valid.
            if (value.Count == 0)
                return;

            // For example, with count 16 and length 16, adding 40 elements needs 56 slots.
            // Doubling gives only 32, so EnsureCapacity uses 56 instead.
            if (_count + value.Count > _array.Length)
                EnsureCapacity(_count + value.Count);

            ++_version;
            // Copies straight from the source's buffer. Only value.Count slots are taken, so spare
            // slots in the source are ignored.
            Array.Copy(value.InnerArray, 0, _array, _count, value.Count);
            _count += value.Count;
		}

		
		/// Adds the elements of an Vector3F array to the current Vector3FArrayList.
		public virtual void AddRange(Vector3F[] value)
		{
			if (value == null)
                throw new ArgumentNullException("value");

            if (value.Length == 0)
                return;

            if (_count + value.Length > _array.Length)
                EnsureCapacity(_count + value.Length);

            ++_version;
            // The whole array is appended in one block copy after the single version bump.
            Array.Copy(value, 0, _array, _count, value.Length);
            _count += value.Length;
		}


        
		/// Searches the Vector3FArrayList for a specific element using a binary search algorithm 
		/// and returns the zero-based index of the element.
		public virtual int BinarySearch(Vector3F value)
		{
			// Searches only the live range with the default comparer, so the elements must already
			// be sorted that way, as Sort() leaves them. When no element matches, the result is
			// negative and is the bitwise complement of the insertion point.
			return Array.BinarySearch(_array, 0, _count, value);
		}


		
		/// Clears the contents of the Vector3FArrayList.
		public virtual void Clear()
		{
            // Clearing an empty list is a no-op that leaves _version alone, so open enumerators
            // remain usable.
            if (_count == 0)
                return;

            ++_version;
			// Only the live slots are reset. Capacity is unchanged.
			Array.Clear(_array, 0, _count);
			_count = 0;
		}

		
		/// Creates a shallow copy of the Vector3FArrayList.
		public virtual object Clone()
		{
			// The clone's capacity equals _count, not the source capacity. Cloning an empty list
			// gives a zero-length buffer, which grows to 16 on the first Add.
			Vector3FArrayList clone = new Vector3FArrayList(_count);
			Array.Copy(_array, 0, clone._array, 0, _count);
			clone._count = _count;
			clone._version = _version;

			return clone;
		}

		
		/// Determines whether a given element is in the Vector3FArrayList.
		public bool Contains(Vector3F value)
		{
			// This method is not virtual, but it calls the virtual IndexOf, so on a wrapper it
			// searches the wrapped list.
			return IndexOf(value) >= 0;
		}

        bool IList.Contains(object value)
        {
            return this.Contains((Vector3F)value);
        }


		
		/// Copies the entire Vector3FArrayList to a one-dimensional
		/// Vector3F array.
		public virtual void CopyTo(Vector3F[] array)
		{
            // The target must be one-dimensional and hold at least _count elements. An empty
            // target throws ArgumentException even when the list is empty, because index 0 is not
            // below a length of 0.
            ValidateArray(array, 0);
			Array.Copy(_array, array, _count);
		}

		
		/// Copies the Vector3FArrayList to a one-dimensional Vector3F
		/// array, starting at the specified index of the array.
		public virtual void CopyTo(Vector3F[] array, int arrayIndex)
		{
            ValidateArray(array, arrayIndex);
			// Copies only the live range, starting at arrayIndex in the target.
			Array.Copy(_array, 0, array, arrayIndex, _count);
		}

        
        // Defined by ICollection
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            // A one-dimensional array of another element type passes ValidateArray and then throws
            // InvalidCastException at the cast.
            ValidateArray(array, arrayIndex);
            this.CopyTo((Vector3F[])array, arrayIndex);
        }


        public virtual IVector3FEnumerator GetEnumerator()
        {
            // The enumerator records the current _version. Any later change to this list makes its
            // MoveNext, Current and Reset throw.
            return new Vector3FArrayList.Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)this.GetEnumerator();
        }


        public virtual int IndexOf(Vector3F value)
        {
            // Searches only the live range, using Array.IndexOf equality. Spare slots holding
            // default values can never match.
            return Array.IndexOf(_array, value, 0, _count);
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((Vector3F)value);
        }


		
		/// Inserts an element into the Vector3FArrayList at the specified index.
		/// <param name="index">The index at which the Vector3F should be inserted.</param>
		/// <param name="value">The Vector3F to insert.</param>
		public virtual void Insert(int index, Vector3F value)
		{
			if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, null);

            // An index equal to _count is allowed and appends the value at the end.
            if (index > _count)
                throw new ArgumentOutOfRangeException("index", index, null);

			if (_count == _array.Length)
                EnsureCapacity(_count + 1);

            ++_version;
            // Shifts the tail right by one to open the slot. For example, inserting x at 1 into
            // [a,b,c] moves b and c to slots 2 and 3, then writes x, giving [a,x,b,c].
            if (index < _count)
                Array.Copy(_array, index, _array, index + 1, _count - index);

			_array[index] = value;
			_count++;
		}

        void IList.Insert(int index, Object value)
        {
            this.Insert(index, (Vector3F)value);
        }



		/// Returns a read-only Vector3FArrayList wrapper.
		public static Vector3FArrayList ReadOnly(Vector3FArrayList list)
		{
			if (list == null)
                throw new ArgumentNullException("list");

			return new ReadOnlyList(list);
		}

        
        
		/// Removes a specific element from the Vector3FArrayList.
		public virtual void Remove(Vector3F value)
		{
			// Removes only the first equal element. An absent value changes nothing and does not
			// bump _version.
			int index = IndexOf(value);

			if (index >= 0)
				RemoveAt(index);
		}

        void IList.Remove(Object value)
        {
            this.Remove((Vector3F)value);
        }

		
		/// Removes the element at the specified index of the Vector3FArrayList.
		public virtual void RemoveAt(int index)
		{
			ValidateIndex(index); // throws
			
			++_version;
			// The condition decrements _count before comparing. For example, with 5 elements and
			// index 2, _count becomes 4, slots 3 and 4 move down to 2 and 3, and slot 4 is
			// cleared. For index 4, no copy happens and only slot 4 is cleared.
			if (index < (_count = _count - 1))
				Array.Copy(_array, index + 1, _array, index, _count - index);

			// Resets the freed last slot so it does not keep the removed value.
			_array[_count] = default(Vector3F);
		}

		
		/// Removes a range of elements from the Vector3FArrayList.
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		public virtual void RemoveRange(int index, int count)
		{
			if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, null);

			if (count < 0)
                throw new ArgumentOutOfRangeException("count", count, null);

            // For example, with 5 elements, index 3 with count 3 reaches 6 and throws
            // ArgumentException. Index 5 with count 0 is accepted and returns at the next check.
            if (index + count > _count)
                throw new ArgumentException(null);

			if (count == 0)
				return;

            ++_version;
            // For example, with 10 elements, removing 4 at index 3 sets _count to 6. Elements 7 to
            // 9 move to slots 3 to 5, and slots 6 to 9 are then cleared.
            _count -= count;
			if (index < _count)
				Array.Copy(_array, index + count, _array, index, _count - index);

			Array.Clear(_array, _count, count);
		}
		

        
		/// Reverses the order of the elements the Vector3FArrayList.
		public virtual void Reverse()
		{
            // Lists with zero or one element return without bumping _version.
            if (_count <= 1)
                return;

			++_version;
			Array.Reverse(_array, 0, _count);
		}


		/// Reverses the order of the elements in the specified range.
		/// <param name="index">The zero-based starting index of the range to reverse.</param>
		/// <param name="count">The number of elements in the range to reverse.</param>
		public virtual void Reverse(int index, int count)
		{
			if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, null);

			if (count < 0)
                throw new ArgumentOutOfRangeException("count", count, null);

			if (index + count > _count)
                throw new ArgumentException(null);

			// Don't need to do any work if 0 or 1 elements to reverse
			if (count <= 1 || _count <= 1)
                return;

			// The version bumps only when at least two elements are actually reordered.
			++_version;
			Array.Reverse(_array, index, count);
		}

        
		/// Sorts the elements the Vector3FArrayList.
		public virtual void Sort()
		{
            // Uses the default comparer for Vector3F over the live range only.
            if (_count <= 1)
                return;

			++_version;
            Array.Sort(_array, 0, _count);
		}

		
		/// Sorts the Vector3F in the Vector3FArrayList using the specified System.Collections.IComparer.
		/// <param name="comparer">The IComparer implementation to use when comparing Vector3F.</param>
		public virtual void Sort(IComparer comparer)
		{
            if (_count <= 1)
                return;

			++_version;
			// Per Array.Sort, a null comparer falls back to the default comparer.
			Array.Sort(_array, 0, _count, comparer);
		}

		
		/// Sorts the elements the Vector3FArrayList.
		public virtual void Sort(int index, int count, IComparer comparer)
		{
			if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, null);

			if (count < 0)
                throw new ArgumentOutOfRangeException("count", count, null);

			if (index + count > _count)
                throw new ArgumentException(null);

			// Don't need to do any work if 0 or 1 elements to sort
			if (count <= 1 || _count <= 1)
                return;

			++_version;
			// Sorts only the given subrange; elements outside it keep their positions.
			Array.Sort(_array, index, count, comparer);
		}

		
		/// Returns a synchronized (thread-safe) Vector3FArrayList wrapper.
		public static Vector3FArrayList Synchronized(Vector3FArrayList list)
		{
			if (list == null)
                throw new ArgumentNullException("list");

			// The wrapper shares the given list rather than copying it.
			return new SyncList(list);
		}

		
        /// Returns a collection containing the elements of the Common.Math.Vector3FArrayList.
        public virtual Vector3F[] ToArray()
        {
            // The result is a new array sized to the count, and later changes to the list do not
            // affect it.
            Vector3F[] array = new Vector3F[_count];
            Array.Copy(_array, array, _count);
            return array;
        }


        
        /// Sets the capacity to the actual number of elements in the Common.Math.Vector3FArrayList.
        public virtual void TrimToSize()
        {
            // This goes through the Capacity setter, so an empty list ends up with 16 slots, not
            // 0.
            this.Capacity = _count;
        }


		
		// New static method -- not part of ArrayList
		/// Returns a wrapper that keeps the list free of duplicates.
        /// <param name="list">The input Common.Math.Vector3FArrayList.</param>
        public static Vector3FArrayList Unique(Vector3FArrayList list)
		{
            if (list == null)
                throw new ArgumentNullException("list");

            // The loop walks from the end and stops before index 0, which has no earlier element
            // to duplicate. For example, in [a,b,a], n=2 finds a at index 0 < 2 and throws. Empty
            // and single-element lists skip the loop.
            for (int n = list.Count - 1; n > 0; n--) {
                if (list.IndexOf(list[n]) < n) {
                    throw new ArgumentException("list", "list");
                }
            }

			// The wrapper holds the given list itself, so changes made directly on that list are
			// not checked for duplicates.
			return new UniqueList(list);
		}


		private void ValidateEnumeratorIndex(int index)
		{
			// This catches Current before the first MoveNext (index -1) and after the end (index
			// == _count).
			if ((index < 0) || (index >= _count))
                throw new InvalidOperationException();
		}

        private void ValidateVersion(int version)
        {
            if (version != _version)
                throw new InvalidOperationException("Possible changes to the list while an enumeration was in progress.");
        }

		/// <summary>
		/// The checks run in order: null, rank, negative index, index past the end, then room. For
		/// example, with a target of length 10, arrayIndex 7 and 4 elements, 4 &gt; 10 - 7 throws.
		/// </summary>
		private void ValidateArray(Array array, int arrayIndex)
		{
            if (array == null)
                throw new ArgumentNullException("array");
            if (array.Rank > 1)
                throw new ArgumentException(null, "array");
            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, null);
            if (arrayIndex >= array.Length)
                throw new ArgumentException(null, "arrayIndex");
            if (_count > array.Length - arrayIndex)
                throw new ArgumentException(null, "array");
		}

		
		// Allocates a new array with a capacity of _at least_ the specified
		// value.  This array may be discarded at any time, so code that
		// synchronizes against the array, or has references to the array
		// used inside this class must copy this reference to a temp array
		// and work against that.
		private void EnsureCapacity(int min)
		{
            // For example, length 16 with min 17 gives 32, length 16 with min 40 gives 40, and
            // length 0 gives 16.
            int capacity = (_array.Length != 0) ? _array.Length * 2 : _defaultCapacity;

            if (capacity < min)
                capacity = min;

			this.Capacity = capacity;
		}
		
		private void ValidateIndex(int index)
		{
			if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, null);
			// Spare buffer slots past _count are treated as out of range.
			if (index >= _count)
                throw new ArgumentOutOfRangeException("index", index, null);
		}
		
		
        
		/// <summary>
		/// Holds the list, the version seen at creation and a cursor that starts before the first
		/// element.
		/// </summary>
		[Serializable()]
        private sealed class Enumerator : IVector3FEnumerator
        {
            private readonly Vector3FArrayList _collection;
            private readonly int _version;
            private int _index;

            
            internal Enumerator(Vector3FArrayList collection)
            {
                this._collection = collection;
                this._version = collection._version;
                this._index = -1;
            }

            
            public Vector3F Current
            {
                get {
                    // The index check runs before the version check. A stale enumerator positioned
                    // outside the range therefore reports the index error first.
                    _collection.ValidateEnumeratorIndex(_index);
                    _collection.ValidateVersion(_version);
                    // Reading through the indexer checks the index once more against the list's
                    // current count.
                    return _collection[_index];
                }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }


            public bool MoveNext()
            {
                _collection.ValidateVersion(_version);
                // The cursor is compared with the live Count. Each call past the end still
                // advances _index and returns false, and Current then throws.
                return ++_index < _collection.Count;
            }

            public void Reset()
            {
                // Reset also fails once the list has changed, so a stale enumerator cannot be
                // reused.
                _collection.ValidateVersion(_version);
                _index = -1;
            }
        } // Vector3FArrayList.Enumerator


        
		/// <summary>
		/// Wraps a list so that reads pass through and every write throws NotSupportedException.
		/// </summary>
		[Serializable()]
        private sealed class ReadOnlyList : Vector3FArrayList
		{
            private Vector3FArrayList _collection;


            internal ReadOnlyList(Vector3FArrayList list) :
                base(Vector3FArrayList.Tag.Default)
            {
                // The wrapper keeps a reference, so changes made on the wrapped list show through
                // it.
                this._collection = list;
            }


            protected override Vector3F[] InnerArray
            {
                get { return _collection.InnerArray; }
            }


            public override int Capacity
            {
                get { return _collection.Capacity; }
                set { throw new NotSupportedException(); }
            }

            
            public override int Count
            {
                get { return _collection.Count; }
            }

            public override bool IsFixedSize
            {
                // Reports a fixed size because Add, Insert and the Remove calls all throw.
                get { return true; }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override bool IsSynchronized
            {
                // These flags pass through, so a read-only view of a synchronized or unique list
                // reports true for them.
                get { return _collection.IsSynchronized; }
            }

            public override bool IsUnique
            {
                get { return _collection.IsUnique; }
            }


            public override Vector3F this[int index]
            {
                get { return _collection[index]; }
                set { throw new NotSupportedException(); }
            }
            
            
            public override object SyncRoot
            {
                get { return _collection.SyncRoot; }
            }


            public override int Add(Vector3F value)
            {
                throw new NotSupportedException();
            }

            public override void AddRange(Vector3FArrayList value)
            {
                throw new NotSupportedException();
            }

            public override void AddRange(Vector3F[] value)
            {
                throw new NotSupportedException();
            }


            public override int BinarySearch(Vector3F value)
            {
                return _collection.BinarySearch(value);
            }


            public override void Clear() {
                throw new NotSupportedException();
            }

            public override Object Clone()
            {
                // The clone wraps a copy of the inner list, so it no longer follows changes to the
                // original.
                return new Vector3FArrayList.ReadOnlyList((Vector3FArrayList)_collection.Clone());
            }



            public override void CopyTo(Vector3F[] array)
            {
                _collection.CopyTo(array);
            }

            public override void CopyTo(Vector3F[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }
            
            
            public override IVector3FEnumerator GetEnumerator()
            {
                // Returns the inner list's enumerator, so writes made directly on the inner list
                // invalidate it.
                return _collection.GetEnumerator();
            }


            public override int IndexOf(Vector3F value)
            {
                return _collection.IndexOf(value);
            }

            public override void Insert(int index, Vector3F value)
            {
                throw new NotSupportedException();
            }
            
            
            public override void Remove(Vector3F value)
            {
                throw new NotSupportedException();
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException();
            }


            public override void Reverse()
            {
                throw new NotSupportedException();
            }

            public override void Reverse(int index, int count)
            {
                throw new NotSupportedException();
            }


            public override void Sort()
            {
                throw new NotSupportedException();
            }

            public override void Sort(IComparer comparer)
            {
                throw new NotSupportedException();
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                throw new NotSupportedException();
            }


            public override Vector3F[] ToArray()
            {
                return _collection.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException();
            }
		} // ReadOnlyVector3FArrayList


		/// <summary>
		/// Serializes each call by locking the wrapped list's SyncRoot.
		/// </summary>
		[Serializable()]
        private sealed class SyncList : Vector3FArrayList
        {
            private Vector3FArrayList _collection;
            private object _root;

            internal SyncList(Vector3FArrayList list) :
                base(Vector3FArrayList.Tag.Default)
            {
                // For a plain list, the root is the list itself. For a wrapper, it is the SyncRoot
                // of the list that wrapper wraps, so nested wrappers over one list share one lock.
                this._root = list.SyncRoot;
                this._collection = list;
            }


            protected override Vector3F[] InnerArray
            {
                get
                {
                    lock (_root) {
                        return _collection.InnerArray;
                    }
                }
            }


            public override int Capacity
            {
                get
                {
                    lock (_root) {
                        return _collection.Capacity;
                    }
                }

                set
                {
                    lock (_root) {
                        _collection.Capacity = value;
                    }
                }
            }

			
            public override int Count
            {
                get
                {
                    lock (_root) {
                        return _collection.Count;
                    }
                }
            }

            public override bool IsFixedSize
            {
                // These flags are read without the lock.
                get { return _collection.IsFixedSize; }
            }

            public override bool IsReadOnly
            {
                get { return _collection.IsReadOnly; }
            }

            public override bool IsSynchronized
            {
                get { return true; }
            }

            public override bool IsUnique
            {
                get { return _collection.IsUnique; }
            }


            public override Vector3F this[int index]
            {
                get
                {
                    lock (_root) {
                        return _collection[index];
                    }
                }

                set
                {
                    lock (_root) {
                        _collection[index] = value;
                    }
                }
            }


            public override object SyncRoot
            {
                // Returning the captured root lets callers lock the same object that this wrapper
                // uses.
                get { return this._root; }
            }


            public override int Add(Vector3F value)
            {
                lock (_root) {
                    return _collection.Add(value);
                }
            }

            public override void AddRange(Vector3FArrayList value)
            {
                lock (_root) {
                    _collection.AddRange(value);
                }
            }

            public override void AddRange(Vector3F[] value)
            {
                lock (_root) {
                    _collection.AddRange(value);
                }
            }


            public override int BinarySearch(Vector3F value)
            {
                lock (_root) {
                    return _collection.BinarySearch(value);
                }
            }


            public override void Clear()
            {
                lock (_root) {
                    _collection.Clear();
                }
            }

            public override Object Clone()
            {
                lock (_root) {
                    // The new wrapper locks on the clone's own SyncRoot, not on _root.
                    return new Vector3FArrayList.SyncList((Vector3FArrayList)_collection.Clone());
                }
            }



            public override void CopyTo(Vector3F[] array)
            {
                lock (_root) {
                    _collection.CopyTo(array);
                }
            }

            public override void CopyTo(Vector3F[] array, int arrayIndex)
            {
                lock (_root) {
                    _collection.CopyTo(array, arrayIndex);
                }
            }


            public override IVector3FEnumerator GetEnumerator()
            {
                lock (_root) {
                    // The lock covers only creating the enumerator. Iteration runs outside it, so
                    // a concurrent change made through this wrapper makes MoveNext or Current
                    // throw InvalidOperationException.
                    return _collection.GetEnumerator();
                }
            }


            public override int IndexOf(Vector3F value)
            {
                lock (_root) {
                    return _collection.IndexOf(value);
                }
            }


            public override void Insert(int index, Vector3F value)
            {
                lock (_root) {
                    _collection.Insert(index, value);
                }
            }


            public override void Remove(Vector3F value)
            {
                lock (_root) {
                    _collection.Remove(value);
                }
            }

            public override void RemoveAt(int index)
            {
                lock (_root) {
                    _collection.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                lock (_root) {
                    _collection.RemoveRange(index, count);
                }
            }


            public override void Reverse()
            {
                lock (_root) {
                    _collection.Reverse();
                }
            }

            public override void Reverse(int index, int count)
            {
                lock (_root) {
                    _collection.Reverse(index, count);
                }
            }


            public override void Sort()
            {
                lock (_root) {
                    _collection.Sort();
                }
            }

            public override void Sort(IComparer comparer)
            {
                lock (_root) {
                    _collection.Sort(comparer);
                }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                lock (_root) {
                    _collection.Sort(index, count, comparer);
                }
            }


            public override Vector3F[] ToArray()
            {
                lock (_root) {
                    return _collection.ToArray();
                }
            }

            public override void TrimToSize()
            {
                lock (_root) {
                    _collection.TrimToSize();
                }
            }
        } // SyncVector3FArrayList


		/// <summary>
		/// Wraps a list and refuses any write that would store a value already present elsewhere in
		/// it.
		/// </summary>
		[Serializable()]
        private sealed class UniqueList : Vector3FArrayList
		{
            private Vector3FArrayList _collection;
			
            internal UniqueList(Vector3FArrayList list) :
                base(Vector3FArrayList.Tag.Default)
            {
                this._collection = list;
            }


            protected override Vector3F[] InnerArray
            {
                get { return _collection.InnerArray; }
            }


            /// <summary>
            /// Capacity changes pass through unchecked, because they never alter the elements.
            /// </summary>
            public override int Capacity
            {
                get { return _collection.Capacity; }
                set { _collection.Capacity = value; }
            }

            
            public override int Count
            {
                get { return _collection.Count; }
            }

            public override bool IsFixedSize
            {
                get { return _collection.IsFixedSize; }
            }

            public override bool IsReadOnly
            {
                get { return _collection.IsReadOnly; }
            }

			public override bool IsSynchronized
			{
                get { return _collection.IsSynchronized; }
            }


            public override bool IsUnique
            {
                get { return true; }
            }


            public override Vector3F this[int index]
            {
                get { return _collection[index]; }
                set
                {
                    // Checks before writing, so on failure the wrapped list is left unchanged.
                    CheckUnique(index, value);
                    _collection[index] = value;
                }
            }
            
            
            public override object SyncRoot
            {
                get { return _collection.SyncRoot; }
            }


            public override int Add(Vector3F value)
            {
                CheckUnique(value);
                return _collection.Add(value);
            }

            public override void AddRange(Vector3FArrayList value)
            {
                // Each element is checked against the wrapped list and against earlier elements of
                // value. For example, with value [c,d,c], the third element has index 2 but
                // IndexOf(c) is 0, so it throws.
                int index = 0;
                foreach (Vector3F element in value) {
                    CheckUnique(element);
                    if (value.IndexOf(element) < index++) {
                        throw new NotSupportedException();
                    }
                }
                // The copy runs only after every element passes, so a failed check adds nothing.
                _collection.AddRange(value);
            }

            public override void AddRange(Vector3F[] value)
            {
                foreach (Vector3F element in value) {
                    CheckUnique(element);
                    // A value whose first and last positions differ occurs at least twice in the
                    // array. For example, in [c,d,c], IndexOf gives 0 and LastIndexOf gives 2, so
                    // it throws.
                    if (Array.IndexOf(value, element) != Array.LastIndexOf(value, element)) {
                        throw new NotSupportedException();
                    }
                }
                _collection.AddRange(value);
            }


            public override int BinarySearch(Vector3F value)
            {
                return _collection.BinarySearch(value);
            }


            public override void Clear() {
                _collection.Clear();
            }

            public override Object Clone()
            {
                return new Vector3FArrayList.UniqueList((Vector3FArrayList)_collection.Clone());
            }



            public override void CopyTo(Vector3F[] array)
            {
                _collection.CopyTo(array);
            }

            public override void CopyTo(Vector3F[] array, int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }


            public override IVector3FEnumerator GetEnumerator()
            {
                return _collection.GetEnumerator();
            }


            public override int IndexOf(Vector3F value)
            {
                return _collection.IndexOf(value);
            }


            public override void Insert(int index, Vector3F value)
            {
                // Uniqueness is checked before the inner Insert validates the index, so a
                // duplicate throws NotSupportedException even when the index is out of range.
                CheckUnique(value);
                _collection.Insert(index, value);
            }


            public override void Remove(Vector3F value)
            {
                // Removals and the reordering calls below pass through unchecked, because they
                // cannot create duplicates.
                _collection.Remove(value);
            }

            public override void RemoveAt(int index)
            {
                _collection.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                _collection.RemoveRange(index, count);
            }


            public override void Reverse()
            {
                _collection.Reverse();
            }

            public override void Reverse(int index, int count)
            {
                _collection.Reverse(index, count);
            }


            public override void Sort()
            {
                _collection.Sort();
            }

            public override void Sort(IComparer comparer)
            {
                _collection.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                _collection.Sort(index, count, comparer);
            }


            public override Vector3F[] ToArray()
            {
                return _collection.ToArray();
            }

            public override void TrimToSize()
            {
                _collection.TrimToSize();
            }


            // Uniqueness test
            private void CheckUnique(Vector3F value)
            {
                // this.IndexOf forwards to the wrapped list, so the search covers that list's live
                // elements.
                if (this.IndexOf(value) >= 0) {
                    throw new NotSupportedException();
                }
            }

            private void CheckUnique(int index, Vector3F value)
            {
                // Storing a value at the index that already holds it is allowed. For example, in
                // [a,b], setting [0]=a passes, but setting [1]=a finds a at 0 and throws.
                int pos = this.IndexOf(value);
                if (pos >= 0 && pos != index) {
                    throw new NotSupportedException();
                }
            }
        }
    }
}
