/*
 * Keeps a growable list of ComplexD values in an array whose first _count slots hold the items.
 * Adds, inserts and removes shift elements in place, and EnsureCapacity grows the array when a
 * write would overflow it. Every mutation bumps _version, which the nested Enumerator compares
 * against the value it captured at creation. The static ReadOnly, Synchronized and Unique
 * factories return wrapper lists that hold a reference to an existing list and forward to it: one
 * rejects writes, one locks around each call, and one rejects values already present. Wrappers
 * keep no items of their own.
 */
namespace Common.Math
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Security.Permissions;

	#region ComplexDArrayList

	/// <summary>
	/// Implements both the typed IComplexDList surface and non-generic IList; the explicit IList
	/// members cast their object arguments to ComplexD and forward to the typed virtual methods, so
	/// overrides in the wrappers apply to both.
	/// </summary>
	[Serializable]
	public class ComplexDArrayList : IComplexDList, IList, ICloneable {

		#region Private fields.

		/// <summary>
		/// Capacity used by the parameterless constructor, by EnsureCapacity when the array is
		/// empty, and by SetCapacity(0).
		/// </summary>
		private const int _defaultCapacity = 16;
		/// <summary>
		/// Backing store; only indices 0 to _count - 1 are live items, the rest is spare capacity.
		/// </summary>
		private ComplexD[] _array;
		private int _count;
		/// <summary>
		/// Bumped by every mutating call so live enumerators can detect changes; not serialized, so
		/// a deserialized list restarts at 0.
		/// </summary>
		[NonSerialized]
		private int _version;

		#endregion

		#region Nested enumerations.

		/// <summary>
		/// Marker type that selects the private constructor used by the wrappers, so it can be told
		/// apart from the public constructors.
		/// </summary>
		private enum Tag {
			Default
		}

		#endregion

		#region Nested classes.

		#region Enumerator

		/// <summary>
		/// Walks the list by index and fails once the list has changed since the enumerator was
		/// made; it starts before the first item.
		/// </summary>
		[Serializable]
		private sealed class Enumerator : IComplexDEnumerator, IEnumerator {

			#region Private fields.

			private readonly ComplexDArrayList _collection;
			/// <summary>
			/// Version snapshot taken at construction; any later mutation of the list makes
			/// MoveNext, Reset and Current throw.
			/// </summary>
			private readonly int _version;

			private int _index;

			#endregion

			#region Constructors.

			internal Enumerator(ComplexDArrayList collection) {
				_collection = collection;
				_version = collection._version;
				_index = -1;
			}

			#endregion

			#region IComplexDEnumerator impl.

			public ComplexD Current {
				get {
					// Check throws InvalidOperationException when Current is read before the first
					// MoveNext or after MoveNext has returned false, and it runs before the
					// version test.
					_collection.Check(_index);
					_collection.CheckVersion(_version);
					return _collection[_index];
				}
			}

			#endregion

			#region IEnumerator impl.

			object IEnumerator.Current {
				get { return this.Current; }
			}

			public bool MoveNext() {
				_collection.CheckVersion(_version);
				// Advances first, then compares, so on a list of 3 items the calls return true,
				// true, true, then false with _index left at 3.
				return ++_index < _collection.Count;
			}

			public void Reset() {
				_collection.CheckVersion(_version);
				_index = -1;
			}

			#endregion

		}

		#endregion

		#region ReadOnlyList

		/// <summary>
		/// Read-only view over another list: reads forward to it and every mutator throws
		/// NotSupportedException. It holds a reference, so later changes made through the wrapped
		/// list show up in the view.
		/// </summary>
		[Serializable]
		private sealed class ReadOnlyList : ComplexDArrayList {

			#region Private fields.

			private ComplexDArrayList _collection;

			#endregion

			#region Constructors.

			internal ReadOnlyList(ComplexDArrayList collection)
				: base(Tag.Default) {
				_collection = collection;
			}

			#endregion

			#region Properties.

			/// <summary>
			/// AddRange(ComplexDArrayList) copies straight from InnerArrayPtr, so the wrapper must
			/// expose the wrapped list's array rather than its own unset one.
			/// </summary>
			protected override ComplexD[] InnerArrayPtr {
				get { return _collection.InnerArrayPtr; }
			}

			[SpecialName]
			public override int GetCapacity() {
				return _collection.GetCapacity();
			}

			[SpecialName]
			public override void SetCapacity(int value) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override int Count {
				get { return _collection.Count; }
			}

			public override bool IsFixedSize {
				get { return true; }
			}

			public override bool IsReadOnly {
				get { return true; }
			}

			public override bool IsSynchronized {
				get { return _collection.IsSynchronized; }
			}

			[SpecialName]
			public override bool GetAllowNull() {
				return _collection.GetAllowNull();
			}

			public override ComplexD this[int index] {
				get { return _collection[index]; }
				set { throw new NotSupportedException(InnerError.INT042); }
			}

			public override object SyncRoot {
				get { return _collection.SyncRoot; }
			}

			#endregion

			#region Public methods.

			public override int Add(ComplexD value) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void AddRange(ComplexDArrayList collection) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void AddRange(ComplexD[] array) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override int BinarySearch(ComplexD value) {
				return _collection.BinarySearch(value);
			}

			public override void Clear() {
				throw new NotSupportedException(InnerError.INT042);
			}

			/// <summary>
			/// Copies the wrapped list and wraps the copy again, so the clone is also read-only.
			/// </summary>
			public override Object Clone() {
				return new ReadOnlyList((ComplexDArrayList)_collection.Clone());
			}

			/// <summary>
			/// Returns the wrapped list's Clone2 result directly, which is a plain writable
			/// ComplexDArrayList rather than another read-only view.
			/// </summary>
			public override ComplexDArrayList Clone2() {
				return _collection.Clone2();
			}

			public override void CopyTo(ComplexD[] array) {
				_collection.CopyTo(array);
			}

			public override void CopyTo(ComplexD[] array, int index) {
				_collection.CopyTo(array, index);
			}

			public override IComplexDEnumerator GetEnumerator() {
				return _collection.GetEnumerator();
			}

			public override int IndexOf(ComplexD value) {
				return _collection.IndexOf(value);
			}

			public override void InsertItem(int index, ComplexD value) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Remove(ComplexD value) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void RemoveAt(int index) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void RemoveRange(int index, int count) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Reverse() {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Reverse(int index, int count) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Sort() {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Sort(IComparer comparer) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override void Sort(int index, int count, IComparer comparer) {
				throw new NotSupportedException(InnerError.INT042);
			}

			public override ComplexD[] ToArray() {
				return _collection.ToArray();
			}

			public override void TrimToSize() {
				throw new NotSupportedException(InnerError.INT042);
			}

			#endregion
		}
		#endregion

		#region SyncList

		/// <summary>
		/// Wrapper that runs each forwarded call inside a lock on the wrapped list's SyncRoot, so
		/// callers sharing that root serialize with it.
		/// </summary>
		[Serializable]
		private sealed class SyncList : ComplexDArrayList {

			#region Private fields.

			private ComplexDArrayList _collection;
			/// <summary>
			/// The wrapped list's SyncRoot, taken once at construction and also handed out by this
			/// wrapper's SyncRoot.
			/// </summary>
			private object _root;

			#endregion

			#region Constructors.

			internal SyncList(ComplexDArrayList collection)
				: base(Tag.Default) {
				_root = collection.SyncRoot;
				_collection = collection;
			}

			#endregion

			#region Properties.

			protected override ComplexD[] InnerArrayPtr {
				get {
					lock (_root) {
						return _collection.InnerArrayPtr;
					}
				}
			}

			[SpecialName]
			public override int GetCapacity() {
				lock (_root) {
					return _collection.GetCapacity();
				}
			}

			[SpecialName]
			public override void SetCapacity(int value) {
				lock (_root) {
					_collection.SetCapacity(value);
				}
			}

			public override int Count {
				get {
					lock (_root) {
						return _collection.Count;
					}
				}
			}

			/// <summary>
			/// IsFixedSize, IsReadOnly and GetAllowNull are forwarded without taking the lock.
			/// </summary>
			public override bool IsFixedSize {
				get { return _collection.IsFixedSize; }
			}

			public override bool IsReadOnly {
				get { return _collection.IsReadOnly; }
			}

			public override bool IsSynchronized {
				get { return true; }
			}

			[SpecialName]
			public override bool GetAllowNull() {
				return _collection.GetAllowNull();
			}

			public override ComplexD this[int index] {
				get {
					lock (_root) {
						return _collection[index];
					}
				}
				set {
					lock (_root) {
						_collection[index] = value;
					}
				}
			}

			public override object SyncRoot {
				get { return _root; }
			}

			#endregion

			#region Public methods.

			public override int Add(ComplexD value) {
				lock (_root) {
					return _collection.Add(value);
				}
			}

			public override void AddRange(ComplexDArrayList collection) {
				lock (_root) {
					_collection.AddRange(collection);
				}
			}

			public override void AddRange(ComplexD[] array) {
				lock (_root) {
					_collection.AddRange(array);
				}
			}

			public override int BinarySearch(ComplexD value) {
				lock (_root) {
					return _collection.BinarySearch(value);
				}
			}

			public override void Clear() {
				lock (_root) {
					_collection.Clear();
				}
			}

			/// <summary>
			/// The copy is made under the lock and then wrapped in a new SyncList, which locks on
			/// the copy's own SyncRoot rather than this one.
			/// </summary>
			public override Object Clone() {
				lock (_root) {
					return new SyncList((ComplexDArrayList)_collection.Clone());
				}
			}

			public override ComplexDArrayList Clone2() {
				lock (_root) {
					return _collection.Clone2();
				}
			}

			public override void CopyTo(ComplexD[] array) {
				lock (_root) {
					_collection.CopyTo(array);
				}
			}

			public override void CopyTo(ComplexD[] array, int index) {
				lock (_root) {
					_collection.CopyTo(array, index);
				}
			}

			public override IComplexDEnumerator GetEnumerator() {
				// The lock covers only creating the enumerator; moving through it afterwards runs
				// without the lock.
				lock (_root) {
					return _collection.GetEnumerator();
				}
			}

			public override int IndexOf(ComplexD value) {
				lock (_root) {
					return _collection.IndexOf(value);
				}
			}

			public override void InsertItem(int index, ComplexD value) {
				lock (_root) {
					_collection.InsertItem(index, value);
				}
			}

			public override void Remove(ComplexD value) {
				lock (_root) {
					_collection.Remove(value);
				}
			}

			public override void RemoveAt(int index) {
				lock (_root) {
					_collection.RemoveAt(index);
				}
			}

			public override void RemoveRange(int index, int count) {
				lock (_root) {
					_collection.RemoveRange(index, count);
				}
			}

			public override void Reverse() {
				lock (_root) {
					_collection.Reverse();
				}
			}

			public override void Reverse(int index, int count) {
				lock (_root) {
					_collection.Reverse(index, count);
				}
			}

			public override void Sort() {
				lock (_root) {
					_collection.Sort();
				}
			}

			public override void Sort(IComparer comparer) {
				lock (_root) {
					_collection.Sort(comparer);
				}
			}

			public override void Sort(int index, int count, IComparer comparer) {
				lock (_root) {
					_collection.Sort(index, count, comparer);
				}
			}

			public override ComplexD[] ToArray() {
				lock (_root) {
					return _collection.ToArray();
				}
			}

			public override void TrimToSize() {
				lock (_root) {
					_collection.TrimToSize();
				}
			}

			#endregion
		}

		#endregion

		#region UniqueList

		/// <summary>
		/// Wrapper that refuses to add, insert or assign a value that IndexOf already finds in the
		/// wrapped list, throwing NotSupportedException. Removing, sorting and reversing pass
		/// straight through.
		/// </summary>
		[Serializable]
		private sealed class UniqueList : ComplexDArrayList {

			#region Private fields.

			private ComplexDArrayList _collection;

			#endregion

			#region Constructors.

			internal UniqueList(ComplexDArrayList collection)
				: base(Tag.Default) {
				_collection = collection;
			}

			#endregion

			#region Properties.

			protected override ComplexD[] InnerArrayPtr {
				get { return _collection.InnerArrayPtr; }
			}

			[SpecialName]
			public override int GetCapacity() {
				return _collection.GetCapacity();
			}

			[SpecialName]
			public override void SetCapacity(int value) {
				_collection.SetCapacity(value);
			}

			public override int Count {
				get { return _collection.Count; }
			}

			public override bool IsFixedSize {
				get { return _collection.IsFixedSize; }
			}

			public override bool IsReadOnly {
				get { return _collection.IsReadOnly; }
			}

			public override bool IsSynchronized {
				get { return _collection.IsSynchronized; }
			}

			[SpecialName]
			public override bool GetAllowNull() {
				return true;
			}

			public override ComplexD this[int index] {
				get { return _collection[index]; }
				set {
					// Assigning a value to the slot that already holds it is allowed; only a match
					// at a different index is rejected.
					CheckValue(index, value);
					_collection[index] = value;
				}
			}

			public override object SyncRoot {
				get { return _collection.SyncRoot; }
			}

			#endregion

			#region Public methods.

			public override int Add(ComplexD value) {
				CheckValue(value);
				return _collection.Add(value);
			}

			public override void AddRange(ComplexDArrayList collection) {
				// Each incoming item is checked against the current contents, and its first
				// position in the incoming list must not be before the current position. For [a,
				// b, a], at position 2 IndexOf(a) is 0, so it throws before anything is added.
				int index = 0;
				foreach (ComplexD ptr in collection) {
					CheckValue(ptr);
					if (collection.IndexOf(ptr) < index++) throw new NotSupportedException(InnerError.INT043);
				}
				_collection.AddRange(collection);
			}

			public override void AddRange(ComplexD[] array) {
				foreach (ComplexD ptr in array) {
					CheckValue(ptr);
					// A value whose first and last positions in the array differ occurs more than
					// once, so the whole call is rejected before anything is copied.
					if (global::System.Array.IndexOf(array, ptr) != global::System.Array.LastIndexOf(array, ptr)) throw new NotSupportedException(InnerError.INT043);
				}
				_collection.AddRange(array);
			}

			public override int BinarySearch(ComplexD value) {
				return _collection.BinarySearch(value);
			}

			public override void Clear() {
				_collection.Clear();
			}

			public override Object Clone() {
				return new UniqueList((ComplexDArrayList)_collection.Clone());
			}

			public override ComplexDArrayList Clone2() {
				return _collection.Clone2();
			}

			public override void CopyTo(ComplexD[] array) {
				_collection.CopyTo(array);
			}

			public override void CopyTo(ComplexD[] array, int index) {
				_collection.CopyTo(array, index);
			}

			public override IComplexDEnumerator GetEnumerator() {
				return _collection.GetEnumerator();
			}

			public override int IndexOf(ComplexD value) {
				return _collection.IndexOf(value);
			}

			public override void InsertItem(int index, ComplexD value) {
				CheckValue(value);
				_collection.InsertItem(index, value);
			}

			public override void Remove(ComplexD value) {
				_collection.Remove(value);
			}

			public override void RemoveAt(int index) {
				_collection.RemoveAt(index);
			}

			public override void RemoveRange(int index, int count) {
				_collection.RemoveRange(index, count);
			}

			public override void Reverse() {
				_collection.Reverse();
			}

			public override void Reverse(int index, int count) {
				_collection.Reverse(index, count);
			}

			public override void Sort() {
				_collection.Sort();
			}

			public override void Sort(IComparer comparer) {
				_collection.Sort(comparer);
			}

			public override void Sort(int index, int count, IComparer comparer) {
				_collection.Sort(index, count, comparer);
			}

			public override ComplexD[] ToArray() {
				return _collection.ToArray();
			}

			public override void TrimToSize() {
				_collection.TrimToSize();
			}

			#region Private methods.

			/// <summary>
			/// Rejects the value if IndexOf finds it anywhere in the wrapped list.
			/// </summary>
			private void CheckValue(ComplexD value) {
				if (IndexOf(value) < 0) return;
				throw new NotSupportedException(InnerError.INT043);
			}

			/// <summary>
			/// Variant for index assignment that ignores a match at the slot being overwritten.
			/// </summary>
			private void CheckValue(int index, ComplexD value) {
				int existingIndex = IndexOf(value);
				if (existingIndex < 0 || existingIndex == index) return;
				throw new NotSupportedException(InnerError.INT043);
			}

			#endregion

			#endregion
		}

		#endregion

		#endregion

		#region Constructors.

		/// <summary>
		/// Starts with room for 16 items and a count of 0.
		/// </summary>
		public ComplexDArrayList() {
			_array = new ComplexD[_defaultCapacity];
		}

		/// <summary>
		/// A capacity of 0 is accepted and gives an empty array; the first Add then grows it to the
		/// default of 16 through EnsureCapacity.
		/// </summary>
		public ComplexDArrayList(int capacity) {
			if (capacity < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT003, capacity, InnerMessage.MSG007);
			_array = new ComplexD[capacity];
		}

		/// <summary>
		/// Sizes the array to exactly the source's count, so AddRange fits without growing.
		/// </summary>
		public ComplexDArrayList(ComplexDArrayList collection) {
			if (collection == null) throw new ArgumentNullException(InnerError.INT001);
			_array = new ComplexD[collection.Count];
			this.AddRange(collection);
		}

		public ComplexDArrayList(ComplexD[] array) {
			if (array == null) throw new ArgumentNullException(InnerError.INT002);
			_array = new ComplexD[array.Length];
			this.AddRange(array);
		}

		/// <summary>
		/// Leaves _array null; the shown code calls it only from the wrappers, which override the
		/// members that would touch it.
		/// </summary>
		private ComplexDArrayList(Tag tag) {
		}

		#endregion

		#region Properties.

		/// <summary>
		/// Raw backing array, including unused slots past Count; wrappers override it to point at
		/// the wrapped list's array.
		/// </summary>
		protected virtual ComplexD[] InnerArrayPtr {
			[SpecialName] get { return _array; }
		}

		[SpecialName]
		public virtual int GetCapacity() {
			return _array.Length;
		}

		[SpecialName]
		public virtual void SetCapacity(int value) {
			// Requesting the current length is a no-op, so no copy is made.
			if (value == _array.Length) return;
			if (value < _count)
				throw new ArgumentOutOfRangeException(InnerError.INT004, value, InnerMessage.MSG008);
			// A request for 0 on an empty list allocates the default 16 slots rather than a
			// zero-length array, so TrimToSize on an empty list of capacity 32 leaves capacity 16.
			if (value == 0) _array = new ComplexD[_defaultCapacity];
			else {
				ComplexD[] newArray = new ComplexD[value];
				// Copies only the live items; spare slots in the new array start at
				// default(ComplexD).
				global::System.Array.Copy(_array, newArray, _count);
				_array = newArray;
			}
		}

		#region ICollection members.

		public virtual int Count {
			get { return _count; }
		}

		public virtual bool IsFixedSize {
			get { return false; }
		}

		public virtual bool IsReadOnly {
			get { return false; }
		}

		public virtual bool IsSynchronized {
			get { return false; }
		}

		#endregion

		#region IList members.

		[SpecialName]
		public virtual bool GetAllowNull() {
			return false;
		}

		/// <summary>
		/// Both accessors reject indices outside 0 to Count - 1 through CheckIndex, even when spare
		/// capacity exists there.
		/// </summary>
		public virtual ComplexD this[int index] {
			get {
				CheckIndex(index);
				return _array[index];
			}
			set {
				CheckIndex(index);
				// Even overwriting a slot counts as a change, so enumerators already running will
				// throw.
				++_version;
				_array[index] = value;
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException for a boxed value of another type.
		/// </summary>
		object IList.this[int index] {
			get { return this[index]; }
			set {
				this[index] = (ComplexD)value;
			}
		}

		#endregion

		#region ICollection pattern members.

		public virtual object SyncRoot {
			get { return this; }
		}

		#endregion

		#endregion

		#region Methods.

		public virtual int Add(ComplexD value) {
			// Grows only when full; with 16 items in 16 slots the array doubles to 32.
			if (_count == _array.Length) EnsureCapacity(_count + 1);
			++_version;
			_array[_count] = value;
			// Returns the index the value was stored at, then increments the count.
			return _count++;
		}

		int IList.Add(object value) {
			return this.Add((ComplexD)value);
		}

		public virtual void AddRange(ComplexDArrayList collection) {
			if (collection == null)
				throw new ArgumentNullException(InnerError.INT001);
			// An empty source returns early without bumping _version, so enumerators stay valid.
			if (collection.Count == 0) return;
			if (_count + collection.Count > _array.Length)
				EnsureCapacity(_count + collection.Count);
			++_version;
			// Copies from the source's raw array, so a wrapper passed here supplies its wrapped
			// list's array through InnerArrayPtr.
			global::System.Array.Copy(collection.InnerArrayPtr, 0, _array, _count, collection.Count);
			_count += collection.Count;
		}

		public virtual void AddRange(ComplexD[] array) {
			if (array == null)
				throw new ArgumentNullException(InnerError.INT002);
			if (array.Length == 0) return;
			if (_count + array.Length > _array.Length)
				EnsureCapacity(_count + array.Length);
			++_version;
			global::System.Array.Copy(array, 0, _array, _count, array.Length);
			_count += array.Length;
		}

		public virtual int BinarySearch(ComplexD value) {
			// Searches only the live items using the default comparer for ComplexD; the range must
			// already be sorted, and a missing value yields a negative number, the bitwise
			// complement of where it would go.
			return global::System.Array.BinarySearch<ComplexD>(_array, 0, _count, value);
		}

		public virtual void Clear() {
			if (_count == 0) return;
			++_version;
			// Resets the vacated slots to default so the array does not keep old values; capacity
			// is unchanged.
			global::System.Array.Clear(_array, 0, _count);
			_count = 0;
		}

		/// <summary>
		/// The copy's capacity equals the current count, so a list of 3 items in 16 slots clones to
		/// a 3-slot array.
		/// </summary>
		public virtual object Clone() {
			ComplexDArrayList copy = new
			 ComplexDArrayList(_count);
			global::System.Array.Copy(_array, 0, copy._array, 0, _count);
			copy._count = _count;
			copy._version = _version;
			return copy;
		}

		/// <summary>
		/// Not virtual, but it goes through the virtual IndexOf, so wrappers answer it from their
		/// wrapped list.
		/// </summary>
		public bool Contains(ComplexD value) {
			return this.IndexOf(value) >= 0;
		}

		bool IList.Contains(object value) {
			return this.Contains((ComplexD)value);
		}

		/// <summary>
		/// Same copy as Clone but typed as ComplexDArrayList so callers need no cast.
		/// </summary>
		public virtual ComplexDArrayList Clone2() {
			ComplexDArrayList copy = new
			 ComplexDArrayList(_count);
			global::System.Array.Copy(_array, 0, copy._array, 0, _count);
			copy._count = _count;
			copy._version = _version;
			return copy;
		}

		public virtual void CopyTo(ComplexD[] array) {
			// The private CopyTo(Array, int) only validates the target; the actual copy happens on
			// the next line.
			this.CopyTo((Array)array, 0);
			global::System.Array.Copy(_array, array, _count);
		}

		public virtual void CopyTo(ComplexD[] array, int index) {
			this.CopyTo((Array)array, index);
			global::System.Array.Copy(_array, 0, array, index, _count);
		}

		/// <summary>
		/// Resolves to the private validating overload first and then to the typed copy, which
		/// validates again before copying.
		/// </summary>
		void ICollection.CopyTo(Array array, int index) {
			this.CopyTo(array, index);
			this.CopyTo((ComplexD[])array, index);
		}

		public virtual IComplexDEnumerator GetEnumerator() {
			return new Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return (IEnumerator)this.GetEnumerator();
		}

		public virtual int IndexOf(ComplexD value) {
			return global::System.Array.IndexOf(_array, value, 0, _count);
		}

		int IList.IndexOf(object value) {
			return this.IndexOf((ComplexD)value);
		}

		/// <summary>
		/// Index equal to Count is allowed and appends at the end.
		/// </summary>
		public virtual void InsertItem(int index, ComplexD value) {
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG007);
			if (index > _count)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG009);
			if (_count == _array.Length) EnsureCapacity(_count + 1);
			++_version;
			// Shifts the tail right by one; inserting at 1 into a list of 4 moves 3 items from
			// slots 1 to 3 into slots 2 to 4.
			if (index < _count) global::System.Array.Copy(_array, index, _array, index + 1, _count - index);
			_array[index] = value;
			_count++;
		}

		void IList.Insert(int index, object value) {
			this.InsertItem(index, (ComplexD)value);
		}

		/// <summary>
		/// Wraps rather than copies, so the result tracks later changes to list.
		/// </summary>
		public static ComplexDArrayList ReadOnly(ComplexDArrayList list) {
			if (list == null) throw new ArgumentNullException(InnerError.INT001);
			return new ReadOnlyList(list);
		}

		public virtual void Remove(ComplexD value) {
			int index = this.IndexOf(value);
			if (index >= 0) RemoveAt(index);
		}

		void IList.Remove(object value) {
			this.Remove((ComplexD)value);
		}

		public virtual void RemoveAt(int index) {
			CheckIndex(index);
			++_version;
			// Decrements the count first, then shifts the tail left; removing index 1 from 5 items
			// sets count to 4 and moves 3 items from slots 2 to 4 into 1 to 3.
			if (index < --_count) global::System.Array.Copy(_array, index + 1, _array, index, _count - index);
			// Clears the now-unused last slot so it holds default(ComplexD).
			_array[_count] = default(ComplexD);
		}

		public virtual void RemoveRange(int index, int count) {
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG007);
			if (count < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT009, count, InnerMessage.MSG007);
			// With 6 items, index 5 and count 2 fails here because 5 + 2 exceeds 6.
			if (index + count > _count)
				throw new ArgumentException(InnerMessage.MSG010);
			if (count == 0) return;
			++_version;
			_count -= count;
			// With 6 items, removing index 1 and count 2 leaves count 4 and moves slots 3 to 5
			// into 1 to 3.
			if (index < _count) global::System.Array.Copy(_array, index + count, _array, index, _count - index);
			// Clears the count slots freed at the tail, here slots 4 and 5.
			global::System.Array.Clear(_array, _count, count);
		}

		public virtual void Reverse() {
			if (_count <= 1) return;
			++_version;
			global::System.Array.Reverse(_array, 0, _count);
		}

		public virtual void Reverse(int index, int count) {
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG007);
			if (count < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT009, count, InnerMessage.MSG007);
			if (index + count > _count)
				throw new ArgumentException(InnerMessage.MSG010);
			// After validation, ranges of 0 or 1 items return without bumping _version.
			if (count <= 1 || _count <= 1) return;
			++_version;
			global::System.Array.Reverse(_array, index, count);
		}

		public virtual void Sort() {
			if (_count <= 1) return;
			++_version;
			// Uses the default comparer for ComplexD over the live items only.
			global::System.Array.Sort<ComplexD>(_array, 0, _count);
		}

		public virtual void Sort(IComparer comparer) {
			if (_count <= 1) return;
			++_version;
			// Goes through the non-generic Array.Sort, so the comparer receives boxed values; a
			// null comparer means the default comparer.
			global::System.Array.Sort((Array)_array, 0, _count, comparer);
		}

		public virtual void Sort(int index, int count, IComparer comparer) {
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG007);
			if (count < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT009, count, InnerMessage.MSG007);
			if (index + count > _count)
				throw new ArgumentException(InnerMessage.MSG010);
			if (count <= 1 || _count <= 1) return;
			++_version;
			global::System.Array.Sort((Array)_array, index, count, comparer);
		}

		/// <summary>
		/// Returns a SyncList that locks on list.SyncRoot, which for a plain list is the list
		/// itself.
		/// </summary>
		public static ComplexDArrayList Synchronized(ComplexDArrayList list) {
			if (list == null) throw new ArgumentNullException(InnerError.INT001);
			return new SyncList(list);
		}

		public virtual ComplexD[] ToArray() {
			ComplexD[] array = new ComplexD[_count];
			global::System.Array.Copy(_array, array, _count);
			return array;
		}

		public virtual void TrimToSize() {
			// Shrinks capacity to Count; see SetCapacity for the empty-list case, which resets to
			// 16 instead of 0.
			SetCapacity(_count);
		}

		public static ComplexDArrayList Unique(ComplexDArrayList list) {
			if (list == null) throw new ArgumentNullException(InnerError.INT001);
			// Walks back from the last item and needs the first match of each item to be at its
			// own index; for [x, y, x], index 2 finds x at 0 and throws. Duplicates are checked
			// once here, and afterwards UniqueList checks each new value.
			for (int index = list.Count - 1; index > 0; --index) {
				if (list.IndexOf(list[index]) < index)
					throw new ArgumentException(InnerError.INT001, InnerMessage.MSG013);
			}
			return new UniqueList(list);
		}

		#region Private methods.

		/// <summary>
		/// Used only by the enumerator; unlike CheckIndex it throws InvalidOperationException
		/// because the problem is the enumerator's position.
		/// </summary>
		private void Check(int index) {
			if (index < 0 || index >= _count)
				throw new InvalidOperationException(InnerMessage.MSG014);
		}

		/// <summary>
		/// Throws once the list has been mutated since the enumerator captured the version.
		/// </summary>
		private void CheckVersion(int version) {
			if (version != _version)
				throw new InvalidOperationException(InnerMessage.MSG015);
		}

		/// <summary>
		/// Validates a copy target without copying: the array must be one-dimensional and start at
		/// index, and the items must fit after index.
		/// </summary>
		private void CopyTo(Array array, int index) {
			if (array == null)
				throw new ArgumentNullException(InnerError.INT002);
			if (array.Rank > 1)
				throw new ArgumentException(InnerMessage.MSG016, InnerError.INT002);
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT014, index, InnerMessage.MSG007);
			// Index must point inside the array even when the list is empty, so copying to a
			// zero-length array throws.
			if (index >= array.Length)
				throw new ArgumentException(InnerMessage.MSG017, InnerError.INT014);
			// With 5 items and an array of length 8, index 3 fits because 8 - 3 = 5, but index 4
			// throws.
			if (_count > array.Length - index)
				throw new ArgumentException(InnerMessage.MSG018, InnerError.INT002);
		}

		private void EnsureCapacity(int min) {
			// Doubles the current length, or uses 16 when it is 0, and takes min if that is
			// larger; adding 40 items to 10 in 16 slots gives max(32, 50) = 50.
			int newCapacity = _array.Length != 0 ? _array.Length * 2 : _defaultCapacity;
			if (newCapacity < min) newCapacity = min;
			SetCapacity(newCapacity);
		}

		private void CheckIndex(int index) {
			if (index < 0)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG007);
			if (index >= _count)
				throw new ArgumentOutOfRangeException(InnerError.INT007, index, InnerMessage.MSG019);
		}

		#endregion

		#endregion
	}

	#endregion
}
