using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Common.Math
{
	/// <summary>
	/// Class for manipulation of dynamic arrays of double.
	/// </summary>
	/// <seealso cref="List{T}"></seealso>
	[Serializable()]
	[SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals")]
	public class DoubleArrayList : IDoubleList, ICloneable
	{
		/// <summary>
		/// A read-only wrapper for <see cref="DoubleArrayList"/>.
		/// </summary>
		[Serializable()]
		private sealed class ReadOnlyList : DoubleArrayList
		{
			/// <summary>
			/// The wrapped list owned by the caller; every read goes to it, so later changes to
			/// that list show through this wrapper.
			/// </summary>
			private DoubleArrayList _collection;

			/// <summary>
			/// The private base constructor leaves the inherited storage unallocated, so every
			/// member that would touch it is overridden here.
			/// </summary>
			internal ReadOnlyList(DoubleArrayList l)
				: base(Tag.Default)
			{
				_collection = l;
			}

			/// <summary>
			/// Forwarded so that AddRange on another list can copy straight from the wrapped list's
			/// storage when this wrapper is passed as the source.
			/// </summary>
			protected override double[] ItemArray
			{
				get
				{
					return _collection.ItemArray;
				}
			}

			public override int Capacity
			{
				get
				{
					return _collection.Capacity;
				}
				set
				{
					// Resizing is rejected along with every other mutation, so Count and Capacity
					// change only through the wrapped list.
					throw new NotSupportedException(za.bhw.yh());
				}
			}

			public override int Count
			{
				get
				{
					return _collection.Count;
				}
			}

			/// <summary>
			/// Reported as fixed-size whatever the wrapped list is, because no member here can add
			/// or remove elements.
			/// </summary>
			public override bool IsFixedSize
			{
				get { return true; }
			}

			public override bool IsReadOnly
			{
				get { return true; }
			}

			public override bool IsSynchronized
			{
				get { return _collection.IsSynchronized; }
			}

			public override bool IsUnique
			{
				get
				{
					return _collection.IsUnique;
				}
			}

			public override double this[int index]
			{
				get
				{
					return _collection[index];
				}
				set
				{
					throw new NotSupportedException(za.bhw.yh());
				}
			}

			public override object SyncRoot
			{
				get
				{
					return _collection.SyncRoot;
				}
			}

			public override int Add(double value)
			{
				throw new NotSupportedException(za.bhw.yh());
			}

			public override void AddRange(DoubleArrayList collection)
			{
				throw new NotSupportedException(za.bhw.yh());
			}

			public override void AddRange(double[] values)
			{
				throw new NotSupportedException(za.bhw.yh());
			}

			public override int BinarySearch(double value)
			{
				return _collection.BinarySearch(value);
			}

			public override void Clear()
			{
				throw new NotSupportedException(za.bhw.yh());
			}

			/// <summary>
			/// The result is a read-only wrapper around an independent copy, so it no longer tracks
			/// the original list.
			/// </summary>
			public override object Clone()
			{
				return new ReadOnlyList((DoubleArrayList)_collection.Clone());
			}

			/// <summary>
			/// The inner list builds this copy, so it comes back writable even though it is
			/// requested through a read-only wrapper.
			/// </summary>
			public override DoubleArrayList GetRange()
			{
				return _collection.GetRange();
			}

			public override void CopyTo(double[] values)
			{
				_collection.CopyTo(values);
			}

			public override void CopyTo(double[] values, int index)
			{
				_collection.CopyTo(values, index);
			}

			/// <summary>
			/// The enumerator belongs to the wrapped list, so it is invalidated by changes made
			/// directly to that list.
			/// </summary>
			public override IDoubleEnumerator GetEnumerator()
			{
				return _collection.GetEnumerator();
			}

			public override int IndexOf(double value)
			{
				return _collection.IndexOf(value);
			}

			public override void Insert(int index, double value)
			{
				throw new NotSupportedException(za.bhw.yh());
			}

			public override void Remove(double value)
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

			public override double[] ToArray()
			{
				return _collection.ToArray();
			}

			public override void TrimToSize()
			{
				throw new NotSupportedException(za.bhw.yh());
			}
		}


		/// <summary>
		/// A thread-synchronized wrapper for <see cref="DoubleArrayList"/>.
		/// </summary>
		[Serializable()]
		private sealed class SyncList : DoubleArrayList
		{
			/// <summary>
			/// The wrapped list; all of its state is read and written only while holding the lock
			/// on _root.
			/// </summary>
			private DoubleArrayList _collection;
			/// <summary>
			/// The lock object, taken from the wrapped list's SyncRoot so that all synchronized
			/// wrappers of the same list share a single lock.
			/// </summary>
			private object _root;

			internal SyncList(DoubleArrayList l)
				: base(Tag.Default)
			{
				// Captured once here; if the wrapped list reported a different SyncRoot later,
				// this wrapper would keep locking the original object.
				_root = l.SyncRoot;
				_collection = l;
			}

			protected override double[] ItemArray
			{
				get
				{
					lock (_root)
					{
						return _collection.ItemArray;
					}
				}
			}

			public override int Capacity
			{
				get
				{
					lock (_root)
					{
						return _collection.Capacity;
					}
				}
				set
				{
					lock (_root)
					{
						_collection.Capacity = value;
					}
				}
			}

			public override int Count
			{
				get
				{
					lock (_root)
					{
						return _collection.Count;
					}
				}
			}

			public override bool IsFixedSize
			{
				// Read without the lock; the value comes from the wrapped list's type and cannot
				// change.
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
				// Read without the lock for the same reason as IsFixedSize.
				get
				{
					return _collection.IsUnique;
				}
			}

			public override double this[int index]
			{
				get
				{
					lock (_root)
					{
						return _collection[index];
					}
				}
				set
				{
					lock (_root)
					{
						_collection[index] = value;
					}
				}
			}

			public override object SyncRoot
			{
				// Callers can lock on this object to make several calls atomic together with the
				// wrapper's own calls.
				get { return _root; }
			}

			public override int Add(double value)
			{
				lock (_root)
				{
					return _collection.Add(value);
				}
			}

			public override void AddRange(DoubleArrayList collection)
			{
				lock (_root)
				{
					_collection.AddRange(collection);
				}
			}

			public override void AddRange(double[] values)
			{
				lock (_root)
				{
					_collection.AddRange(values);
				}
			}

			public override int BinarySearch(double value)
			{
				lock (_root)
				{
					return _collection.BinarySearch(value);
				}
			}

			public override void Clear()
			{
				lock (_root)
				{
					_collection.Clear();
				}
			}

			/// <summary>
			/// The copy is taken under the lock and wrapped again, so the clone is also
			/// synchronized but has a lock of its own.
			/// </summary>
			public override object Clone()
			{
				lock (_root)
				{
					return new SyncList((DoubleArrayList)_collection.Clone());
				}
			}

			public override DoubleArrayList GetRange()
			{
				lock (_root)
				{
					return _collection.GetRange();
				}
			}

			public override void CopyTo(double[] values)
			{
				lock (_root)
				{
					_collection.CopyTo(values);
				}
			}

			public override void CopyTo(double[] values, int index)
			{
				lock (_root)
				{
					_collection.CopyTo(values, index);
				}
			}

			/// <summary>
			/// The lock covers only creating the enumerator; iterating runs without it, and another
			/// thread's change makes MoveNext throw.
			/// </summary>
			public override IDoubleEnumerator GetEnumerator()
			{
				lock (_root)
				{
					return _collection.GetEnumerator();
				}
			}

			public override int IndexOf(double value)
			{
				lock (_root)
				{
					return _collection.IndexOf(value);
				}
			}

			public override void Insert(int index, double value)
			{
				lock (_root)
				{
					_collection.Insert(index, value);
				}
			}

			public override void Remove(double value)
			{
				lock (_root)
				{
					_collection.Remove(value);
				}
			}

			public override void RemoveAt(int index)
			{
				lock (_root)
				{
					_collection.RemoveAt(index);
				}
			}

			public override void RemoveRange(int index, int count)
			{
				lock (_root)
				{
					_collection.RemoveRange(index, count);
				}
			}

			public override void Reverse()
			{
				lock (_root)
				{
					_collection.Reverse();
				}
			}

			public override void Reverse(int index, int count)
			{
				lock (_root)
				{
					_collection.Reverse(index, count);
				}
			}

			public override void Sort()
			{
				lock (_root)
				{
					_collection.Sort();
				}
			}

			public override void Sort(IComparer comparer)
			{
				lock (_root)
				{
					_collection.Sort(comparer);
				}
			}

			public override void Sort(int index, int count, IComparer comparer)
			{
				lock (_root)
				{
					_collection.Sort(index, count, comparer);
				}
			}

			public override double[] ToArray()
			{
				lock (_root)
				{
					return _collection.ToArray();
				}
			}

			public override void TrimToSize()
			{
				lock (_root)
				{
					_collection.TrimToSize();
				}
			}
		}


		/// <summary>
		/// Used only to select the private constructor that wrappers call, so they do not allocate
		/// a storage array.
		/// </summary>
		private enum Tag
		{
			Default
		}


		/// <summary>
		/// A uniqueness guarenteed wrapper for <see cref="DoubleArrayList"/>.
		/// </summary>
		[Serializable()]
		private sealed class UniqueList : DoubleArrayList
		{
			/// <summary>
			/// The wrapped list; only changes made through this wrapper are checked for duplicates.
			/// </summary>
			private DoubleArrayList _collection;

			internal UniqueList(DoubleArrayList l)
				: base(Tag.Default)
			{
				_collection = l;
			}

			protected override double[] ItemArray
			{
				get
				{
					return _collection.ItemArray;
				}
			}

			public override int Capacity
			{
				get
				{
					return _collection.Capacity;
				}
				set
				{
					_collection.Capacity = value;
				}
			}

			public override int Count
			{
				get
				{
					return _collection.Count;
				}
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

			public override double this[int index]
			{
				get
				{
					return _collection[index];
				}
				// The index is checked before the write, so a value already in the list is
				// rejected unless it sits at that same index.
				set
				{
					// Writing the value that is already at that index passes, because IndexOf then
					// returns that index.
					ValidateUniqueness(index, value);
					_collection[index] = value;
				}
			}

			public override object SyncRoot
			{
				get { return _collection.SyncRoot; }
			}

			public override int Add(double value)
			{
				ValidateUniqueness(value);
				return _collection.Add(value);
			}

			/// <summary>
			/// Every value is checked before anything is added, so a duplicate of an existing
			/// element leaves the list unchanged.
			/// </summary>
			public override void AddRange(DoubleArrayList collection)
			{
				// Values are compared against the current contents and against the values before
				// them in the incoming collection, so repeats inside it are caught too.
				int i = 0;
				foreach(double v in collection)
				{
					ValidateUniqueness(v);
					if (collection.IndexOf(v) < i++)
						throw new NotSupportedException(za.bhw.yI());
				}
				_collection.AddRange(collection);
			}

			public override void AddRange(double[] values)
			{
				foreach(double v in values)
				{
					ValidateUniqueness(v);
					if (Array.IndexOf(values, v) != Array.LastIndexOf(values, v))
						throw new NotSupportedException(za.bhw.yI());
				}
				_collection.AddRange(values);
			}

			public override int BinarySearch(double value)
			{
				return _collection.BinarySearch(value);
			}

			public override void Clear()
			{
				_collection.Clear();
			}

			public override object Clone()
			{
				return new UniqueList((DoubleArrayList)_collection.Clone());
			}

			public override DoubleArrayList GetRange()
			{
				return _collection.GetRange();
			}

			public override void CopyTo(double[] values)
			{
				_collection.CopyTo(values);
			}

			public override void CopyTo(double[] values, int index)
			{
				_collection.CopyTo(values, index);
			}

			public override IDoubleEnumerator GetEnumerator()
			{
				return _collection.GetEnumerator();
			}

			public override int IndexOf(double value)
			{
				return _collection.IndexOf(value);
			}

			/// <summary>
			/// Checked before inserting so a rejected value leaves the list untouched.
			/// </summary>
			public override void Insert(int index, double value)
			{
				ValidateUniqueness(value);
				_collection.Insert(index, value);
			}

			/// <summary>
			/// Removing, reordering and clearing cannot create duplicates, so they forward without
			/// checks.
			/// </summary>
			public override void Remove(double value)
			{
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

			public override double[] ToArray()
			{
				return _collection.ToArray();
			}

			public override void TrimToSize()
			{
				_collection.TrimToSize();
			}

			/// <summary>
			/// Equality follows Array.IndexOf on double, so 0.0 and -0.0 count as the same value
			/// and NaN matches NaN.
			/// </summary>
			private void ValidateUniqueness(double value)
			{
				if (IndexOf(value) >= 0)
					throw new NotSupportedException(za.bhw.yI());
			}

			/// <summary>
			/// Variant for the indexer setter: the value may already exist only at the slot that is
			/// being overwritten.
			/// </summary>
			private void ValidateUniqueness(int index, double value)
			{
				int valueCollectionIndex = IndexOf(value);
				if (valueCollectionIndex >= 0 && valueCollectionIndex != index)
					throw new NotSupportedException(za.bhw.yI());
			}
		}


		/// <summary>
		/// Used both for the parameterless constructor and whenever the capacity is set to zero or
		/// grown from an empty array.
		/// </summary>
		private const int _defaultCapacity = 16;
		/// <summary>
		/// Slots from _count up to the array's end always hold default(double), because Clear,
		/// RemoveAt and RemoveRange zero the slots they free.
		/// </summary>
		private double[] _array;
		/// <summary>
		/// Number of live elements; always between 0 and _array.Length.
		/// </summary>
		private int _count;
		/// <summary>
		/// Excluded from serialization, so a deserialized list starts at version 0 and cannot match
		/// enumerators from before it was saved.
		/// </summary>
		[NonSerialized()]
		private int _version;


		/// <summary>
		/// Initializes a wrapper instance that keeps no storage of its own.
		/// </summary>
		private DoubleArrayList(Tag tag)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleArrayList"/> class.
		/// </summary>
		public DoubleArrayList()
		{
			// Empty list with room for 16 elements before the first reallocation.
			_array = new double[_defaultCapacity];
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleArrayList"/> class with the specified initial capacity.
		/// </summary>
		/// <param name="capacity">The initial number of elements that the <see cref="DoubleArrayList"/> can contain.</param>
		public DoubleArrayList(int capacity)
		{
			// Zero is allowed; the first Add then grows the array to the default capacity of 16.
			if (capacity < 0)
				throw new ArgumentOutOfRangeException(za.bhw.a(), capacity, za.bhw.vC());

			_array = new double[capacity];
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleArrayList"/> class, containing elements copied from the specified <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="collection">The <see cref="DoubleArrayList"/> whose elements are copied to the new collection.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="collection"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		public DoubleArrayList(DoubleArrayList collection)
		{
			if (collection == null)
				throw new ArgumentNullException(za.bhw.A());

			// Presized to the exact source length, so the AddRange below never needs to grow.
			_array = new double[collection.Count];
			// Copies through the source's ItemArray, which lets a wrapper be passed as the source.
			AddRange(collection);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="DoubleArrayList"/> class, containing elements copied from the specified <b>double[]</b>.
		/// </summary>
		/// <param name="values">The <b>double[]</b> whose elements are copied to the new collection.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		public DoubleArrayList(double[] values)
		{
			if (values == null)
				throw new ArgumentNullException(za.bhw.B());

			// Presized to the exact source length, so the AddRange below never needs to grow.
			_array = new double[values.Length];
			AddRange(values);
		}


		/// <summary>
		/// Gets a <b>double[]</b> containing all of the elements of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <value>
		/// A <b>double[]</b> containing all of the elements of the <see cref="DoubleArrayList"/>.
		/// </value>
		protected virtual double[] ItemArray
		{
			get
			{
				return _array;
			}
		}


		/// <summary>
		/// Gets or sets the number of elements that the <see cref="DoubleArrayList"/> can contain.
		/// </summary>
		/// <value>
		/// The number of elements that the <see cref="DoubleArrayList"/> can contain.
		/// </value>
		/// <remarks>If necessary, <see cref="Capacity"/> is increased to accommodate new elements. Elements can be added to the collection by calling any of the derivitive adding methods.</remarks>
		public virtual int Capacity
		{
			get
			{
				return _array.Length;
			}
			set
			{
				// Checked first so setting the current capacity does not reallocate, even when
				// that capacity is below _count.
				if (value == _array.Length)
					return;

				// Shrinking below the element count would drop data, so it is rejected.
				if (value < _count)
					throw new ArgumentOutOfRangeException(za.bhw.f(), value, za.bhw.vc());

				// A capacity of zero gives a fresh array of 16 instead of an empty one, so
				// TrimToSize on an empty list leaves a capacity of 16.
				if (value == 0)
				{
					_array = new double[_defaultCapacity];
					return;
				}

				double[] newArray = new double[value];
				// Only the live elements are copied; the new tail starts as zeros, which keeps the
				// rule that unused slots hold default(double).
				System.Array.Copy(_array, newArray, _count);
				_array = newArray;
			}
		}


		/// <summary>
		/// Gets the number of elements actually contained in the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <value>
		/// The number of elements actually contained in the <see cref="DoubleArrayList"/>.
		/// </value>
		public virtual int Count
		{
			get
			{
				return _count;
			}
		}


		/// <summary>
		/// Gets a value indicating whether the <see cref="DoubleArrayList"/> has a fixed size.
		/// </summary>
		/// <value>
		/// Returns <B>false</B> always because <see cref="DoubleArrayList"/> is dynamic.
		/// </value>
		public virtual bool IsFixedSize
		{
			get { return false; }
		}


		/// <summary>
		/// Gets a value indicating whether the <see cref="DoubleArrayList"/> is read-only.
		/// </summary>
		/// <value>
		/// Returns <B>false</B> always because <see cref="DoubleArrayList"/> is mutable.
		/// </value>
		public virtual bool IsReadOnly
		{
			get { return false; }
		}


		/// <summary>
		/// Gets a value indicating whether access to the <see cref="DoubleArrayList"/> is synchronized (thread-safe).
		/// </summary>
		/// <value>
		/// Returns <B>false</B> always because <see cref="DoubleArrayList"/> is not synchronized. To obtain a synchronization wrapper use one of the Syncronized derivitives.
		/// </value>
		/// <seealso cref="Synchronized(DoubleArrayList collection)"/>
		public virtual bool IsSynchronized
		{
			get { return false; }
		}


		/// <summary>
		/// Gets a value indicating whether the collection is unique, that is whether it disallows duplicates.
		/// </summary>
		/// <value>
		/// Returns <B>false</B> always because <see cref="DoubleArrayList"/> allows duplicates. To obtain a wrapper that disallows duplicates use the <see cref="GetUnique(DoubleArrayList collection)"/> method.
		/// </value>
		/// <seealso cref="GetUnique(DoubleArrayList)"/>
		public virtual bool IsUnique
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The index of the element to get or set.</param>
		/// <value>
		/// <b>double</b> - The element at the specified index.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		public virtual double this[int index]
		{
			get
			{
				ValidateIndex(index);
				return _array[index];
			}
			set
			{
				// Index must be below Count, not below Capacity, so spare slots cannot be read or
				// written.
				ValidateIndex(index);
				// Every write advances the version, even one that stores an equal value, which
				// invalidates open enumerators.
				_version++;
				_array[index] = value;
			}
		}


		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">The index of the element to get or set.</param>
		/// <value>The element at the specified index.</value>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				// Unboxing requires a boxed double exactly; a boxed int or float throws
				// InvalidCastException.
				this[index] = (double)value;
			}
		}


		/// <summary>
		/// Gets an <see cref="Object"/> that can be used to synchronize access to the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <value>
		/// An <see cref="Object"/> that can be used to synchronize access to the <see cref="DoubleArrayList"/>.
		/// </value>
		/// <remarks>Because access to <see cref="DoubleArrayList"/> instances is <b>not</b> synchronized by default, the IsSynchronized property returns <B>false</B>. To obtain a synchronization wrapper use one of the Syncronized derivatives.<para/>To increase performance, <see cref="DoubleArrayList"/> does not provide synchronization; instead, you must implement your own synchronization.<para/><b>Notes to Inheritors:</b><para/> Collection classes include the <c>SyncRoot</c> property to allow multi-threaded applications to use normal locking statements to manage collections manually. Position-independent locking mechanisms have been avoided because they incur unnecessary and undesirable performance overhead. While providing uniform locking constructs such as <c>TextReader.Synchronized</c> for pattern-specific wrappers, it is expected that individual collections will override <c>SyncRoot</c> to represent their specific needs.</remarks>
		/// <seealso cref="Synchronized(DoubleArrayList collection)"/>
		public virtual object SyncRoot
		{
			get { return this; }
		}


		/// <summary>
		/// Adds an element to the end of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <b>double</b> to be added.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		/// <seealso cref="DoubleArrayList.AddRange(DoubleArrayList collection)"/>
		public virtual int Add(double value)
		{
			// Grows only when full; EnsureCapacity at least doubles, so adding n elements one at a
			// time costs amortized constant time each.
			if (_count == _array.Length)
				EnsureCapacity(_count + 1);

			_version++;
			_array[_count] = value;
			// Returns the index the value was stored at, then increments the count; an empty list
			// returns 0.
			return _count++;
		}


		/// <summary>
		/// Adds an <see cref="Object"/> to the end of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> to be added.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		/// <seealso cref="DoubleArrayList.Add(double)"/>
		int IList.Add(object value)
		{
			return Add((double)value);
		}


		/// <summary>
		/// Adds the elements of another collection to the end of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="collection">The <see cref="DoubleArrayList"/> whose elements should be added to the end of the <see cref="DoubleArrayList"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="collection"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <seealso cref="DoubleArrayList.Add(double value)"/>
		public virtual void AddRange(DoubleArrayList collection)
		{
			if (collection == null)
				throw new ArgumentNullException(za.bhw.A());

			// Returns before touching the version, so adding an empty collection does not
			// invalidate enumerators.
			if (collection.Count == 0)
				return;

			// Example: capacity 16, count 10, adding 30 needs 40; doubling gives 32, which is too
			// small, so the capacity becomes 40.
			if (_count + collection.Count > _array.Length)
				EnsureCapacity(_count + collection.Count);

			_version++;
			// Reads the source's ItemArray, which is its backing array and may be longer than its
			// Count, so only Count elements are copied.
			System.Array.Copy(collection.ItemArray, 0, _array, _count, collection.Count);
			_count += collection.Count;
		}


		/// <summary>
		/// Adds the elements of a <b>double[]</b> to the end of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="values">The <b>double[]</b> whose elements should be added to the end of the <see cref="DoubleArrayList"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <seealso cref="DoubleArrayList.Add(double value)"/>
		public virtual void AddRange(double[] values)
		{
			if (values == null)
				throw new ArgumentNullException(za.bhw.B());

			if (values.Length == 0)
				return;

			if (_count + values.Length > _array.Length)
				EnsureCapacity(_count + values.Length);

			_version++;
			System.Array.Copy(values, 0, _array, _count, values.Length);
			_count += values.Length;
		}


		/// <summary>
		/// Searches the entire sorted <see cref="DoubleArrayList"/> for an element using the default comparer and returns the zero-based index of the element.
		/// </summary>
		/// <param name="value">The <b>double</b> to locate.</param>
		/// <returns>The zero-based index of <i>value</i> in the sorted <see cref="DoubleArrayList"/>, if <i>value</i> is found; otherwise, a negative number that is the bitwise complement of the index of the next element that is larger than <i>value</i> or, if there is no larger element, the bitwise complement of <see cref="Count"/>.</returns>
		/// <remarks>
		/// <para>The <see cref="DoubleArrayList"/> must already be sorted according to the comparer implementation; otherwise, the result is incorrect.</para>
		/// <para>The method uses the <see cref="Array.BinarySearch(double[], double)"/> method to search the <see cref="DoubleArrayList"/>.</para>
		/// </remarks>
		public virtual int BinarySearch(double value)
		{
			// Limited to the first _count slots so the zeroed spare slots are never searched. The
			// list must already be sorted in ascending order.
			return System.Array.BinarySearch(_array, 0, _count, value);
		}


		/// <summary>
		/// Removes all elements from the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <remarks>The <see cref="Clear"/> method sets the <see cref="Count"/> property to 0. It does not affect the <see cref="Capacity"/> value.</remarks>
		public virtual void Clear()
		{
			// An empty list returns before the version changes, so clearing it leaves enumerators
			// valid.
			if (_count == 0)
				return;

			_version++;
			// Zeroes the used slots to keep the unused tail at default(double); the capacity stays
			// as it is.
			System.Array.Clear(_array, 0, _count);
			_count = 0;
		}


		/// <summary>
		/// Creates a shallow copy of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>A shallow copy of the <see cref="DoubleArrayList"/>.</returns>
		/// <remarks>The <see cref="Clone"/> method does not clone the elements contained in the collection; it just copies the references in the collection.</remarks>
		public virtual object Clone()
		{
			// The copy's capacity equals the current count, with a minimum of zero slots, so its
			// first Add grows it to 16.
			DoubleArrayList newCollection = new DoubleArrayList(_count);
			System.Array.Copy(_array, 0, newCollection._array, 0, _count);
			newCollection._count = _count;
			// The copy takes over the version number but is a separate list; enumerators of the
			// original do not follow it.
			newCollection._version = _version;
			return newCollection;
		}


		/// <summary>
		/// Determines whether the <see cref="DoubleArrayList"/> contains a specific element.
		/// </summary>
		/// <param name="value">The <b>double</b> to locate in the <see cref="DoubleArrayList"/>.</param>
		/// <returns><B>true</B> if the <see cref="DoubleArrayList"/> contains a specific element; otherwise, <B>false</B>.</returns>
		/// <seealso cref="DoubleArrayList.IndexOf(double value)"/>
		public bool Contains(double value)
		{
			return IndexOf(value) >= 0;
		}


		/// <summary>
		/// Determines whether the <see cref="DoubleArrayList"/> contains a specific element.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> to locate in the <see cref="DoubleArrayList"/>.</param>
		/// <returns><B>true</B> if the <see cref="DoubleArrayList"/> contains a specific element; otherwise, <B>false</B>.</returns>
		/// <seealso cref="DoubleArrayList.IndexOf(double value)"/>
		bool IList.Contains(object value)
		{
			return Contains((double)value);
		}


		/// <summary>
		/// Creates a shallow copy of a range of elements in the source <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>A shallow copy of a range of elements in the source <see cref="DoubleArrayList"/>.</returns>
		/// <remarks>The <see cref="GetRange"/> method does not clone the elements contained in the collection; it just copies the references in the collection.</remarks>
		public virtual DoubleArrayList GetRange()
		{
			// Same as Clone: this copies the whole list, with no range bounds.
			DoubleArrayList newCollection = new DoubleArrayList(_count);
			System.Array.Copy(_array, 0, newCollection._array, 0, _count);
			newCollection._count = _count;
			newCollection._version = _version;
			return newCollection;
		}


		/// <summary>
		/// Copies the entire <see cref="DoubleArrayList"/> to a compatible one-dimensional <b>double[]</b>, starting at the beginning of the target array.
		/// </summary>
		/// <param name="values">The one-dimensional <b>double[]</b> that is the destination of the elements copied from <see cref="DoubleArrayList"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="values"/> is multidimensional.</para>
		/// <para>-or-</para>
		/// <para><paramref name="values"/> does not have zero-based indexing.</para>
		/// <para>-or-</para>
		/// <para><paramref name="values"/> is too small to contain the <see cref="DoubleArrayList"/>.</para>
		/// </exception>
		public virtual void CopyTo(double[] values)
		{
			// Destination checks happen before copying, so a failed check writes nothing into
			// values.
			ValidateArrayForCopy(values, 0);
			System.Array.Copy(_array, values, _count);
		}


		/// <summary>
		/// Copies the entire <see cref="DoubleArrayList"/> to a compatible one-dimensional <b>double[]</b>, starting at the specified index of the target array.
		/// </summary>
		/// <param name="values">The one-dimensional <b>double[]</b> that is the destination of the elements copied from <see cref="DoubleArrayList"/>.</param>
		/// <param name="index">The index to start copying.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="values"/> is multidimensional.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than the length of <paramref name="values"/>.</para>
		/// <para>-or-</para>
		/// <para>The number of elements in the source <see cref="DoubleArrayList"/> is greater than the available space from <paramref name="index"/> to the end of the destination array.</para>
		/// </exception>
		public virtual void CopyTo(double[] values, int index)
		{
			ValidateArrayForCopy(values, index);
			System.Array.Copy(_array, 0, values, index, _count);
		}


		/// <summary>
		/// Copies the entire <see cref="DoubleArrayList"/> to a compatible one-dimensional <see cref="Object"/>, starting at the specified index of the target array.
		/// </summary>
		/// <param name="values">The one-dimensional <see cref="Object"/> that is the destination of the elements copied from <see cref="DoubleArrayList"/>.</param>
		/// <param name="index">The zero-based index in <paramref name="values"/> at which copying begins.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="values"/> is multidimensional.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than the length of <paramref name="values"/>.</para>
		/// <para>-or-</para>
		/// <para>The number of elements in the source <see cref="DoubleArrayList"/> is greater than the available space from <paramref name="index"/> to the end of the destination array.</para>
		/// <para>-or-</para>
		/// <para>The elements in the source <see cref="DoubleArrayList"/> are the wrong type for the destination array.</para>
		/// <para>-or-</para>
		/// <para>The type of the source <see cref="DoubleArrayList"/> cannot be cast automatically to the type of the destination <see cref="Array"/>.</para>
		/// </exception>
		void ICollection.CopyTo(Array values, int index)
		{
			// The checks apply to any Array; the cast that follows throws InvalidCastException for
			// arrays that are not double[].
			ValidateArrayForCopy(values, index);
			CopyTo((double[])values, index);
		}


		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>An enumerator for the entire <see cref="DoubleArrayList"/>.</returns>
		public virtual IDoubleEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}


		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>An enumerator for the entire <see cref="DoubleArrayList"/>.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}


		/// <summary>
		/// Searches for the specified <b>double</b> and returns the zero-based index of the first occurrence within the entire <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <b>double</b> to search for.</param>
		/// <returns>The zero-based index of the first occurrence of <i>value</i> within the entire <see cref="DoubleArrayList"/>, if found; otherwise, -1.</returns>
		/// <remarks>This method determines equality using the default equality comparer <see cref="EqualityComparer{T}.Default" qualifyHint="true"/> for <b>double</b>.</remarks>
		public virtual int IndexOf(double value)
		{
			// Searched only up to _count, so the zeroed spare slots never match 0.0.
			return Array.IndexOf(_array, value, 0, _count);
		}


		/// <summary>
		/// Searches for the specified <see cref="Object"/> and returns the zero-based index of the first occurrence within the entire <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> to search for.</param>
		/// <returns>The zero-based index of the first occurrence of <i>value</i> within the entire <see cref="DoubleArrayList"/>, if found; otherwise, -1.</returns>
		/// <remarks>This method determines equality using the default equality comparer <see cref="EqualityComparer{T}.Default" qualifyHint="true"/> for <b>double</b>.</remarks>
		/// <seealso cref="DoubleArrayList.IndexOf(double value)"/>
		int IList.IndexOf(object value)
		{
			return IndexOf((double)value);
		}


		/// <summary>
		/// Inserts an element into the <see cref="DoubleArrayList"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <b>double</b> to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		/// <remarks>
		/// <para>If the <see cref="Count"/> already equals <see cref="Capacity"/>, the capacity of the <see cref="DoubleArrayList"/> is increased before inserting the new element.</para>
		/// <para>If <paramref name="index"/> equals <see cref="Count"/>, <i>value</i> is added to the end of <see cref="DoubleArrayList"/>.</para>
		/// </remarks>
		public virtual void Insert(int index, double value)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
			// index == _count is allowed and appends to the end.
			if (index > _count)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vd());
			if (_count == _array.Length)
				EnsureCapacity(_count + 1);

			_version++;
			// Shifts the tail right by one; Array.Copy handles the overlapping source and target
			// correctly. Example: count 5, index 2 moves slots 2..4 to 3..5.
			if (index < _count)
				System.Array.Copy(_array, index, _array, index + 1, _count - index);
			_array[index] = value;
			_count++;
		}


		/// <summary>
		/// Inserts an element into the <see cref="DoubleArrayList"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <see cref="Object"/> to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		/// <remarks>
		/// <para>If the <see cref="Count"/> already equals <see cref="Capacity"/>, the capacity of the <see cref="DoubleArrayList"/> is increased before inserting the new element.</para>
		/// <para>If <paramref name="index"/> equals <see cref="Count"/>, <i>value</i> is added to the end of <see cref="DoubleArrayList"/>.</para>
		/// </remarks>
		/// <seealso cref="DoubleArrayList.Insert(int index, double value)"/>
		void IList.Insert(int index, object value)
		{
			Insert(index, (double)value);
		}


		/// <summary>
		/// Returns a read-only wrapper for the specified <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>A read-only wrapper for the specified <see cref="DoubleArrayList"/>.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="collection"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		public static DoubleArrayList ReadOnly(DoubleArrayList collection)
		{
			if (collection == null)
				throw new ArgumentNullException(za.bhw.A());

			return new ReadOnlyList(collection);
		}


		/// <summary>
		/// Removes the first occurrence of a specific element from the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <b>double</b> to remove from the <see cref="DoubleArrayList"/>.</param>
		/// <remarks>The <see cref="Remove"/> method searches for the first occurrence of <i>value</i> and removes it from the <see cref="DoubleArrayList"/>.</remarks>
		public virtual void Remove(double value)
		{
			// Only the first match is removed; a value that is absent is ignored without an
			// exception or a version change.
			int index = IndexOf(value);
			if (index >= 0)
				RemoveAt(index);
		}


		/// <summary>
		/// Removes the first occurrence of a specific element from the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Object"/> to remove from the <see cref="DoubleArrayList"/>.</param>
		/// <remarks>The <see cref="Remove"/> method searches for the first occurrence of <i>value</i> and removes it from the <see cref="DoubleArrayList"/>.</remarks>
		/// <seealso cref="DoubleArrayList.Remove(double value)"/>
		void IList.Remove(object value)
		{
			Remove((double)value);
		}


		/// <summary>
		/// Removes the element at the specified index of the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		/// <remarks>Elements following <paramref name="index"/> are moved down to fill the vacated space.</remarks>
		public virtual void RemoveAt(int index)
		{
			ValidateIndex(index);
			_version++;
			// Count drops first; the shift runs only when the removed element was not the last.
			// Example: count 5, index 1 leaves count 4 and moves slots 2..4 to 1..3.
			if (index < --_count)
				System.Array.Copy(_array, index + 1, _array, index, _count - index);
			// Zeroes the slot freed at the end so the unused tail stays at default(double).
			_array[_count] = default(double);
		}


		/// <summary>
		/// Removes a range of elements from the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="count"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="index"/> and <paramref name="count"/> do not denote a valid range of elements in the <see cref="DoubleArrayList"/>.</para>
		/// </exception>
		public virtual void RemoveRange(int index, int count)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
			if (count < 0)
				throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
			// Written as a sum, so an index and count whose total goes past int.MaxValue wraps
			// negative and passes this check.
			if (index + count > _count)
				throw new ArgumentException(za.bhw.vE());
			// A zero-length removal is validated but does not change the version.
			if (count == 0)
				return;

			_version++;
			// Example: count 10, index 2, count 3 leaves count 7, moves slots 5..9 to 2..6, then
			// clears slots 7..9.
			_count -= count;
			if (index < _count)
				System.Array.Copy(_array, index + count, _array, index, _count - index);
			// Zeroes the freed tail so the unused slots stay at default(double).
			System.Array.Clear(_array, _count, count);
		}


		/// <summary>
		/// Reverses the order of the elements in the entire <see cref="DoubleArrayList"/>.
		/// </summary>
		public virtual void Reverse()
		{
			// Lists with zero or one element are left alone and keep their version.
			if (_count <= 1)
				return;

			_version++;
			System.Array.Reverse(_array, 0, _count);
		}


		/// <summary>
		/// Reverses the order of the elements in the specified range.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range to reverse.</param>
		/// <param name="count">The number of elements in the range to reverse.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="count"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="index"/> and <paramref name="count"/> do not denote a valid range of elements in the <see cref="DoubleArrayList"/>.</para>
		/// </exception>
		public virtual void Reverse(int index, int count)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
			if (count < 0)
				throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
			if (index + count > _count)
				throw new ArgumentException(za.bhw.vE());
			// Ranges of zero or one element would not change anything, so enumerators stay valid.
			if (count <= 1 || _count <= 1)
				return;

			_version++;
			System.Array.Reverse(_array, index, count);
		}


		/// <summary>
		/// Sorts the elements in the entire <see cref="DoubleArrayList"/> using the default comparer.
		/// </summary>
		/// <remarks>
		/// <para>This method uses the <see cref="Array.Sort(Array array)"/> method to sort the elements, which uses the <see cref="double.CompareTo(double)"/> method of each element of the array.</para>
		/// <para>The elements of the array must implement the <see cref="IComparable" qualifyHint="true" /> interface.</para>
		/// </remarks>
		public virtual void Sort()
		{
			// The version changes only when there is something to order; the sort uses double's
			// default ordering over the live elements.
			if (_count <= 1)
				return;

			_version++;
			System.Array.Sort(_array, 0, _count);
		}


		/// <summary>
		/// Sorts the elements in the entire <see cref="DoubleArrayList"/> using the specified <see cref="IComparer" qualifyHint="true" />.
		/// </summary>
		/// <param name="comparer">The <see cref="IComparer" qualifyHint="true" /> implementation to use when comparing elements, or a <B>null</B> reference (<B>Nothing</B> in Visual Basic) to use the <see cref="IComparable.CompareTo(object)" qualifyHint="true" /> method of each element.</param>
		/// <exception cref="InvalidOperationException">
		/// <para><paramref name="comparer"/> is <B>null</B> and neither <see cref="DoubleArrayList"/> or <b>double</b> implement the <see cref="IComparable" qualifyHint="true" /> interface.</para>
		/// </exception>
		/// <remarks>
		/// <para>If <paramref name="comparer"/> is a valid <see cref="IComparer"/> instance, the method uses the <see cref="Array.Sort(Array array, IComparer comparer)"/> method to sort the <see cref="DoubleArrayList"/>.</para>
		/// <para>If <paramref name="comparer"/> is a <B>mull</B> reference (<B>Nothing</B> in Visual Basic), the method uses the default <see cref="Array.Sort(Array array)"/> method, which uses the <see cref="IComparer.Compare(object x, object y)"/> method of the element of the <see cref="DoubleArrayList"/>.</para>
		/// <para>The elements of the DoubleArrayList must implement the <see cref="IComparable.CompareTo(object)" qualifyHint="true" /> method unless <paramref name="comparer"/> is not <B>null</B>.</para>
		/// </remarks>
		public virtual void Sort(IComparer comparer)
		{
			if (_count <= 1)
				return;

			_version++;
			// A null comparer falls back to double's default ordering.
			System.Array.Sort(_array, 0, _count, comparer);
		}


		/// <summary>
		/// Sorts the elements in a range of elements in <see cref="DoubleArrayList"/> using the specified comparer.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range to sort.</param>
		/// <param name="count">The number of elements in the range to sort.</param>
		/// <param name="comparer">The <see cref="IComparer" qualifyHint="true" /> implementation to use when comparing elements, or a <B>null</B> reference (<B>Nothing</B> in Visual Basic) to use the <see cref="IComparable.CompareTo(object)" qualifyHint="true" /> method of each element.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="count"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="index"/> and <paramref name="count"/> do not specify a valid range in the <see cref="DoubleArrayList"/>.</para>
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <para><paramref name="comparer"/> is <B>null</B> and neither <see cref="DoubleArrayList"/> or <b>double</b> implements the <see cref="IComparable" qualifyHint="true" /> interface.</para>
		/// </exception>
		/// <remarks>
		/// <para>If <paramref name="comparer"/> is a valid <see cref="IComparer"/> instance, the method uses the <see cref="Array.Sort(Array array, int index, int length, IComparer comparer)"/> method to sort the <see cref="DoubleArrayList"/>.</para>
		/// <para>If <paramref name="comparer"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic), the method uses the default <see cref="Array.Sort(Array array, int index, int length)"/> method, which uses the <see cref="IComparer.Compare(object x, object y)"/> method of the element of the <see cref="DoubleArrayList"/>.</para>
		/// <para>The elements of the DoubleArrayList must implement the <see cref="IComparable.CompareTo(object)" qualifyHint="true" /> method unless <paramref name="comparer"/> is not <B>null</B>.</para>
		/// </remarks>
		public virtual void Sort(int index, int count, IComparer comparer)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
			if (count < 0)
				throw new ArgumentOutOfRangeException(za.bhw.AbM(), count, za.bhw.vC());
			if (index + count > _count)
				throw new ArgumentException(za.bhw.vE());
			// Ranges too short to reorder return before the version changes.
			if (count <= 1 || _count <= 1)
				return;

			_version++;
			System.Array.Sort(_array, index, count, comparer);
		}


		/// <summary>
		/// Returns a synchronized (thread-safe) wrapper for the specified <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="collection">The <see cref="DoubleArrayList"/> to synchronize.</param>
		/// <returns>A synchronized wrapper around the <see cref="DoubleArrayList"/>.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="collection"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <remarks>Any instance members are not guaranteed to be thread-safe.</remarks>
		public static DoubleArrayList Synchronized(DoubleArrayList collection)
		{
			if (collection == null)
				throw new ArgumentNullException(za.bhw.A());

			return new SyncList(collection);
		}


		/// <summary>
		/// Copies the elements of the <see cref="DoubleArrayList"/> to a new <b>double[]</b>.
		/// </summary>
		/// <returns>A <b>double[]</b> containing copies of the elements of the <see cref="DoubleArrayList"/>.</returns>
		/// <remarks><see cref="ToArray"/> returns a plain <b>double[]</b>, whereas <see cref="Clone"/> and <see cref="GetRange()"/> return new instances of the <see cref="DoubleArrayList"/> class.</remarks>
		public virtual double[] ToArray()
		{
			// The returned array has exactly Count elements and shares no storage with the list.
			double[] newArray = new double[_count];
			System.Array.Copy(_array, newArray, _count);
			return newArray;
		}


		/// <summary>
		/// Sets the capacity to the actual number of elements in the <see cref="DoubleArrayList"/>.
		/// </summary>
		public virtual void TrimToSize()
		{
			// Goes through the Capacity setter, so an empty list gets 16 slots rather than 0.
			Capacity = _count;
		}


		/// <summary>
		/// Returns a unique wrapper, which prevents duplicates in the underlying collection, for the specified <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <returns>A unique wrapper around a <see cref="DoubleArrayList"/>.</returns>
		/// <remarks>Changes made to the wrapped collection directly after the wrapper is created are not checked for uniqueness.</remarks>
		public static DoubleArrayList GetUnique(DoubleArrayList collection)
		{
			if (collection == null)
				throw new ArgumentNullException(za.bhw.A());
			// Walks down to index 1; element 0 has nothing before it, so it cannot be a duplicate.
			// IndexOf returns the first match, so any result below i means an earlier equal value.
			for (int i = collection.Count - 1; i > 0; --i)
			{
				// Costs O(n squared) comparisons for a list of n elements.
				if (collection.IndexOf(collection[i]) < i)
					throw new ArgumentException(za.bhw.ve(), za.bhw.A());
			}

			return new UniqueList(collection);
		}


		/// <summary>
		/// Ensure that the source <see cref="Array"/> contains a valid index referring to an element in the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <param name="index">The index to validate.</param>
		/// <exception cref="InvalidOperationException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		private void ValidateElementIndex(int index)
		{
			// Covers both an enumerator that has not started (index -1) and one that has run past
			// the end (index equal to Count).
			if (index < 0 || index >= _count)
				throw new InvalidOperationException(za.bhw.vF());
		}

		/// <summary>
		/// Ensure that the source <see cref="Array"/> contains a different version.
		/// </summary>
		/// <param name="version">The version to validate.</param>
		/// <exception cref="InvalidOperationException">
		/// <para><paramref name="version"/> differs from the version of the source <see cref="Array"/>.</para></exception>
		private void ValidateEnumeratorVersion(int version)
		{
			// Any change that advanced the version since the enumerator was created fails here.
			if (version != _version)
				throw new InvalidOperationException(za.bhw.vf());
		}


		/// <summary>
		/// Ensure that the destination <see cref="Array"/> has enough memory and a valid baseline to support a copy operation.
		/// </summary>
		/// <param name="values">The array to validate.</param>
		/// <param name="index">The index to validate.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="values"/> is a <B>null</B> reference (<B>Nothing</B> in Visual Basic).</para>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="values"/> is multidimensional.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than the length of <paramref name="values"/>.</para>
		/// <para>-or-</para>
		/// <para>The number of elements in the source Array is greater than the available space from <paramref name="index"/> to the end of the destination array.</para>
		/// </exception>
		private void ValidateArrayForCopy(Array values, int index)
		{
			if (values == null)
				throw new ArgumentNullException(za.bhw.B());
			// Rejects multidimensional arrays before index arithmetic uses Length, which counts
			// elements across all dimensions.
			if (values.Rank > 1)
				throw new ArgumentException(za.bhw.vG(), za.bhw.B());
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.b(), index, za.bhw.vC());
			// The index must be strictly below Length, so an empty destination array is always
			// rejected, even when the list is empty.
			if (index >= values.Length)
				throw new ArgumentException(za.bhw.vg(), za.bhw.b());
			// Written as a subtraction so it cannot overflow. Example: Length 10, index 4 leaves
			// room for 6 elements.
			if (_count > values.Length - index)
				throw new ArgumentException(za.bhw.vH(), za.bhw.B());
		}


		/// <summary>
		/// Ensure that the <see cref="DoubleArrayList"/> has enough available space to add items.
		/// </summary>
		/// <param name="minimum">The minimum needed.</param>
		private void EnsureCapacity(int minimum)
		{
			// Doubles the current length, or starts at 16 from an empty array. Example: 16 becomes
			// 32; 0 becomes 16.
			int newCapacity = _array.Length != 0 ? _array.Length * 2 : _defaultCapacity;
			// A bulk add may need more than double, so the request is raised to the exact minimum.
			if (newCapacity < minimum)
				newCapacity = minimum;
			// Goes through the Capacity setter, which copies the live elements into the new array.
			Capacity = newCapacity;
		}


		/// <summary>
		/// Ensure that the <see cref="DoubleArrayList"/> contains an item at the index specified.
		/// </summary>
		/// <param name="index">The index to validate.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para><paramref name="index"/> is less than zero.</para>
		/// <para>-or-</para>
		/// <para><paramref name="index"/> is equal to or greater than <see cref="DoubleArrayList.Count"/>.</para>
		/// </exception>
		private void ValidateIndex(int index)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vC());
			// Upper bound is Count rather than the array length, so spare capacity is out of
			// range.
			if (index >= _count)
				throw new ArgumentOutOfRangeException(za.bhw.vD(), index, za.bhw.vh());
		}


		/// <summary>
		/// A list enumerator that iterates through the <see cref="DoubleArrayList"/>.
		/// </summary>
		/// <remarks>The enumerator will maintain a reference to the source collection and will throw an <see cref="InvalidOperationException"/> option if the collection is modified between start and finish.</remarks>
		[Serializable()]
		private sealed class Enumerator : IDoubleEnumerator
		{
			private readonly DoubleArrayList _collection;
			private readonly int _version;
			private int _index;

			internal Enumerator(DoubleArrayList collection)
			{
				_collection = collection;
				// Snapshot of the list's version at creation; any later change to the list makes
				// this enumerator throw.
				_version = collection._version;
				// Starts before the first element, so Current throws until MoveNext has been
				// called.
				_index = -1;
			}

			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			/// <value>
			/// <b>double</b> - The current element in the collection.
			/// </value>
			/// <exception cref="InvalidOperationException">
			/// <para>The enumerator has not started enumerating the collection.</para>
			/// <para>-or-</para>
			/// <para>The enumerator has finished enumerating the collection.</para>
			/// </exception>
			public double Current
			{
				get
				{
					// The position is checked before the version, so past the end Current reports
					// a bad position even after the list has changed.
					_collection.ValidateElementIndex(_index);
					_collection.ValidateEnumeratorVersion(_version);
					// Goes through the indexer, which checks the index against Count again.
					return _collection[_index];
				}
			}

			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			/// <value>
			/// The current element in the collection.
			/// </value>
			/// <exception cref="InvalidOperationException">
			/// <para>The enumerator has not started enumerating the collection.</para>
			/// <para>-or-</para>
			/// <para>The enumerator has finished enumerating the collection.</para>
			/// </exception>
			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns><B>true</B> if the enumerator was successfully advanced to the next element; <B>false</B> if the enumerator has passed the end of the collection.</returns>
			public bool MoveNext()
			{
				_collection.ValidateEnumeratorVersion(_version);
				// Runs only after the version check, so changing the list always throws here
				// instead of ending the loop early. Once the index reaches Count, each later call
				// keeps returning false.
				return ++_index < _collection.Count;
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first item in the collection.
			/// </summary>
			public void Reset()
			{
				// Resetting after the list changed also throws, so a stale enumerator cannot be
				// reused; create a new one.
				_collection.ValidateEnumeratorVersion(_version);
				_index = -1;
			}
		}
	}

}
