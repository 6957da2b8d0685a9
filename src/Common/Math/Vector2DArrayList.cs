namespace Common.Math {
  using System;
  using System.Collections;

  /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList"]/*' />
  [Serializable]
  public class Vector2DArrayList : IVector2DList, IList, ICloneable, IVector2DCollection, ICollection, IEnumerable {
    private const int _defaultCapacity = 16;

    private Vector2D[] _array;
    private int _count;
    /// <summary>
    /// Not serialized, so a deserialized list starts its version at zero.
    /// </summary>
    [NonSerialized]
    private int _version;

    /// <summary>
    /// Allocates no storage and leaves _count at zero. Only the wrappers call it, and they forward
    /// members to the list they wrap rather than using their own fields.
    /// </summary>
    private Vector2DArrayList(Tag dummy) {
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ArrayList"]/*' />
    public Vector2DArrayList() {
      _array = new Vector2D[_defaultCapacity];
    }


    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ArrayList1"]/*' />
    public Vector2DArrayList(int capacity) {
      if (capacity < 0) throw new ArgumentOutOfRangeException(Res.ArgumentName_Capacity, capacity, Res.ArgumentOutOfRange_NeedNonNegNum);
       // Zero is allowed. The first Add then grows the array to 16.
       _array = new Vector2D[capacity];
    }

    // Constructs a ArrayList with a given initial Capacity. The contents of
    // the ArrayList are copied from the given ICollection. The size and
    // capacity of the new list will both be equal to the size of the
    // given collection.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ArrayList2"]/*' />
    public Vector2DArrayList(Vector2DArrayList c) {
      if (c==null)
        throw new ArgumentNullException(Res.ArgumentNull_Collection);

      // Sized exactly to the source count, so AddRange never has to grow. An empty source gives
      // capacity 0, and the first Add then grows to 16.
      _array = new Vector2D[c.Count];
      AddRange(c);
    }

    // Constructs an ArrayList, copying the contents of the given array. The
    // size and capacity of the new list will both be equal to the size of the
    // given array.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ArrayList4"]/*' />
    public Vector2DArrayList(Vector2D[] list) {
      if (list == null)
        throw new ArgumentNullException(Res.ArgumentNull_Array);
      _array = new Vector2D[list.Length];
      AddRange(list);
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Capacity"]/*' />
    protected virtual Vector2D[] InternalArray {
      get {
      // Wrappers override this to expose the wrapped list's array, so AddRange on a wrapper copies
      // the real items. The array may be longer than Count.
      return _array;
      }
    }

    // Gets and sets the capacity of this list.  The capacity is the size of
    // the internal array used to hold items.  When set, the internal
    // array of the list is reallocated to the given capacity.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Capacity"]/*' />
    public virtual int Capacity {
      get {
        return _array.Length;
      }

      set {
        // Setting the current length is a no-op and keeps the same array.
        if (value != _array.Length) {
          // Shrinking below the item count is rejected, so no item is ever dropped by a resize.
          if (value < _count) throw new ArgumentOutOfRangeException(Res.ArgumentName_Value, value, Res.ArgumentOutOfRange_SmallCapacity);

          if (value > 0) {
            Vector2D[] newArray = new Vector2D[value];
            // Only the first _count slots are copied. Slots beyond them start at default values.
            Array.Copy(_array, 0, newArray, 0, _count);
            _array = newArray;
          } else {
            // A non-positive value never yields an empty array; it resets to 16. TrimToSize on an
            // empty list therefore leaves capacity 16, not 0.
            _array = new Vector2D[_defaultCapacity];
          }
        }
      }
    }

    // Gets the number of elements actually present in the list
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Count"]/*' />
    public virtual int Count {
        get {
          return _count;
        }
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.IsFixedSize"]/*' />
    public virtual bool IsFixedSize {
      get {
        return false;
      }
    }


    // Is this ArrayList read-only?
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.IsReadOnly"]/*' />
    public virtual bool IsReadOnly {
      get {
        return false;
      }
    }

    // Is this ArrayList synchronized (i.e., thread-safe)?  If you want a synchronized
    // collection, you can use Synchronized to get a wrapper for your collection.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.IsSynchronized"]/*' />
    public virtual bool IsSynchronized {
      get {
        return false;
      }
    }

    // Does this list reject duplicate elements?
    public virtual bool IsUniqueList {
      get {
        return false;
      }
    }

    // Fetches the element at the given index.  See GetRange for fetching
    // a range of elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.this"]/*' />
    public virtual Vector2D this[int index] {
        get {
          CheckIndex(index);
          return _array[index];
        }

        set {
          CheckIndex(index);
          // Replacing an item counts as a change, so running enumerators fail afterwards.
          _version++;
          _array[index] = value;
        }
    }

    /// <summary>
    /// A value of another type fails the cast with InvalidCastException.
    /// </summary>
    object IList.this[int index] {
        get {
          return this[index];
        }
        set {
          this[index] = (Vector2D) value;
        }
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.SyncRoot"]/*' />
    public virtual Object SyncRoot {
      get {
        // The list itself is the lock object. SyncList locks on this value.
        return this;
      }
    }

    // Adds the given object to the end of this list. The size of the list is
    // incremented by one. If required, the capacity of the list is doubled
    // before adding the new element.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Add"]/*' />
    public virtual int Add(Vector2D value) {
      // Grows before writing, because the write goes to _array[_count].
      if (_count == _array.Length) InternalAddCapacityForAdditionalElements(_count+1);
      _version++;
      _array[_count]= value;
      // The post-increment returns the index the new item was written to.
      return _count++;
    }

    int IList.Add(object value) {
      return Add((Vector2D) value);
    }


    // Adds the elements of the given collection to the end of this list. If
    // required, the capacity of the list is increased twofold before adding
    // the new elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.AddRange"]/*' />
    public virtual void AddRange(Vector2DArrayList c) {
      if (c==null) 
        throw new ArgumentNullException(Res.ArgumentNull_Collection);

      // An empty range returns before the version bump, so running enumerators stay valid.
      if(c.Count == 0)
        return;

      if(_count + c.Count  > _array.Length)
        InternalAddCapacityForAdditionalElements(_count + c.Count);
      
        _version++;
        // Reads through InternalArray, so when c is a wrapper the items come from the wrapped
        // list's storage. Only the first c.Count slots are copied. If c is this list, the source
        // range 0.._count and the target range _count..2*_count do not overlap, and c.Count is
        // read before _count changes, so the list is simply doubled.
        Array.Copy(c.InternalArray, 0, this._array, this._count, c.Count);
        _count = _count + c.Count;
    }


    // Adds the elements of the given array to the end of this list. If
    // required, the capacity of the list is increased twofold before adding
    // the new elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.AddRange1"]/*' />
    public virtual void AddRange(Vector2D[] array) {
      if (array == null)
        throw new ArgumentNullException(Res.ArgumentNull_Array);

      if(array.Length == 0)
        return;

      if(_count + array.Length  > _array.Length)
        InternalAddCapacityForAdditionalElements(_count + array.Length);

        _version++;
        Array.Copy(array, 0, this._array, this._count, array.Length);
        _count = _count + array.Length;
    }

    // Searches the list for a given element using a binary search
    // algorithm. Elements of the list are compared to the search value using
    // the IComparable interface. This method assumes that the list is
    // already sorted; if this is not the case, the result will be incorrect.
    //
    // The method returns the index of the given value in the list. If the
    // list does not contain the given value, the method returns a negative
    // integer. The bitwise complement operator (~) can be applied to a
    // negative result to produce the index of the first element (if any) that
    // is larger than the given search value.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.BinarySearch"]/*' />
    public virtual int BinarySearch(Vector2D value) {
      // Only the first _count slots are searched. Unused capacity is never compared.
      return Array.BinarySearch(_array, 0, _count, value);
    }

    // Clears the contents of ArrayList.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Clear"]/*' />
    public virtual void Clear() {
      // Clearing an empty list does not change the version.
      if (_count == 0)
        return;
      
      _version++;
      // Only the used slots are cleared. Capacity is kept, so a later refill does not reallocate.
      Array.Clear(_array , 0, _count);
      _count = 0;
    }
    
    // Clones this ArrayList, doing a shallow copy.  (A copy is made of all
    // Object references in the ArrayList, but the Objects pointed to
    // are not cloned).
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Clone"]/*' />
    public virtual Object Clone() {
      // The clone's capacity equals its count, not the source capacity.
      Vector2DArrayList la = new Vector2DArrayList(_count);
      Array.Copy(_array, 0, la._array, 0, _count);
      la._count = _count;
      // The clone starts at the same version number but is counted independently afterwards.
      la._version = _version;
      return la;
    }

    // Contains returns true if the specified element is in the ArrayList.
    // It does a linear, O(n) search.  The equality of elements is determined
    // using IndexOf(value).
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Contains"]/*' />
    public bool Contains(Vector2D value) {
      return IndexOf(value)>=0;
    }

    bool IList.Contains(object value) {
      return Contains((Vector2D) value);
    }


    // Copies this list to the beginning of the given array.
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.CopyTo"]/*' />
    public virtual void CopyTo(Vector2D[] array) {
      ValidateCopyTo(array, 0);
      Array.Copy(_array, array, _count);
    }

    // Copies this list to the given array at the given index.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.CopyTo1"]/*' />
    public virtual void CopyTo(Vector2D[] array, int arrayIndex) {
      ValidateCopyTo(array, arrayIndex);
      Array.Copy(_array, 0, array, arrayIndex, _count);
    }

    void ICollection.CopyTo(Array array , int arrayIndex) {
      ValidateCopyTo(array, arrayIndex);
      // The array must be castable to Vector2D[]; otherwise the cast throws InvalidCastException.
      CopyTo((Vector2D[])array,arrayIndex);
    }


    // Returns an IEnumerator for this ArrayList.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.GetEnumerator"]/*' />
    public virtual IVector2DEnumerator GetEnumerator() {
      return new Enumerator(this);
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    


    // Returns the index of the first occurrence of a given value in a range of
    // this list. The list is searched forwards from beginning to end.
    // The elements of the list are compared to the given value using the
    // Object.Equals method.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.IndexOf"]/*' />
    public virtual int IndexOf(Vector2D value) {
      // Searches only the used slots, comparing with Equals.
      return Array.IndexOf(_array, value, 0, _count);
    }

    int IList.IndexOf(object value) {
      return IndexOf((Vector2D) value);
    }


    // Inserts a value into this list at a given index.  First, the list is
    // reallocated if neccessary to hold the new entry.  Then, if the
    // index points to a valid place in this list, any entries with an index
    // greater than or equal to the input index are copied over to the next
    // location.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Insert"]/*' />
    public virtual void Insert(int index, Vector2D value) {
      if (index < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_NeedNonNegNum);
      // index equal to _count is allowed and appends.
      if (index>_count)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_InsertIndex);
      // Grows before shifting, so the shift always has one free slot at the end.
      if (_count == _array.Length) InternalAddCapacityForAdditionalElements(_count + 1);
      _version++;
      if (index < _count) {
        // Shifts items at index and above one slot right. Array.Copy handles the overlapping
        // ranges within one array.
        Array.Copy(_array, index, _array, index + 1, _count - index);
      }
      _array[index] = value;
      _count++;
    }

    void IList.Insert(int index, Object value) {
      Insert(index, (Vector2D) value);
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ReadOnly"]/*' />
    public static Vector2DArrayList ReadOnly(Vector2DArrayList list) {
      if (list == null) throw new ArgumentNullException(Res.ArgumentNull_Collection);

      // Wraps the given list without copying it.
      return new ReadOnlyList(list);
    }

    // Removes a particular element from the list. If the element exists in the
    // list, the element is removed and all elements located at a higher index
    // are copied over one position with the end result being a reduction in
    // list size by one.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Remove"]/*' />
    public virtual void Remove(Vector2D value) {
      int index = IndexOf(value);
      // Removes only the first equal item. An absent value changes nothing, including the version.
      if (index >=0)
        RemoveAt(index);
    }

    void IList.Remove(object value) {
      Remove((Vector2D) value);
    }


    // Removes the element at the given index. The size of the list is
    // decreased by one.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.RemoveAt"]/*' />
    public virtual void RemoveAt(int index) {
      CheckIndex(index);

      _version++;

      // The pre-decrement makes _count the index of the last element. Items shift only when the
      // removed item was not last. For count 5 and RemoveAt(2), _count becomes 4 and two items
      // move from slots 3..4 to 2..3.
      if (index < --_count) {
        Array.Copy(_array, index + 1, _array, index, _count - index);
      }

      // Clears the slot that fell outside the list after the shift, so unused capacity holds only
      // default values.
      _array[_count] = default(Vector2D);
    }

    // Removes a range of elements from this list.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.RemoveRange"]/*' />
    public virtual void RemoveRange(int index, int count) {
      if (index < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (count < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArgumentOutOfRange_NeedNonNegNum, count, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (index + count > _count)
        throw new ArgumentException(Res.Argument_InvalidOffLen);

      if (count>0) {
        _version++;
        _count -= count;
        if (index < _count) {
          // For count 8 and RemoveRange(2, 3), _count becomes 5 and three items move from 5..7 to
          // 2..4. Line 411 then clears slots 5..7.
          Array.Copy(_array, index+count, _array, index, _count-index);
        }
        Array.Clear(_array, _count, count);
      }
    }

    // Reverses the elements in this list.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Reverse"]/*' />
    public virtual void Reverse() {
      if(_count > 1) {
        _version++;
        Array.Reverse(_array, 0, _count);
      }
    }

    // Reverses the elements in a range of this list. Following a call to this
    // method, an element in the range given by index and count
    // which was previously located at index i will now be located at
    // index index + (index + count - i - 1).
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Reverse1"]/*' />
    public virtual void Reverse(int index, int count) {
      if (index < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (count < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArgumentOutOfRange_NeedNonNegNum, count, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (index + count > _count)
        throw new ArgumentException(Res.Argument_InvalidOffLen);

      if (count > 1 && _count > 1) {
        _version++;
        // Example: index 2, count 4 covers slots 2..5. The item at 3 moves to 2 + (2 + 4 - 3 - 1)
        // = 4.
        Array.Reverse(_array, index, count);
      }
    }

    // Sorts the elements in this list.  Uses the IComparable interface
    // to compare elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Sort"]/*' />
    public virtual void Sort() {
      if (_count > 1)
      {
        _version++;

        // Array.Sort does not keep equal items in their original order.
        Array.Sort(_array, 0, _count);
      }
    }

    // Sorts the elements in this list. Uses
    // the given IComparer interface for comparing elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Sort1"]/*' />
    public virtual void Sort(IComparer comparer) {
      if (_count > 1) {
        _version++;

        // A null comparer falls back to the items' own comparison, as in Array.Sort.
        Array.Sort(_array, 0, _count, comparer);
      }
    }


    // Sorts the elements in a section of this list. The sort compares the
    // elements to each other using the given IComparer interface. If
    // comparer is null, the elements are compared to each other using
    // the IComparable interface, which in that case must be implemented by all
    // elements of the list.
    //
    // This method uses the Array.Sort method to sort the elements.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.Sort2"]/*' />
    public virtual void Sort(int index, int count, IComparer comparer) {
      if (index < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (count < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArgumentOutOfRange_NeedNonNegNum, count, Res.ArgumentOutOfRange_NeedNonNegNum);
      if (index + count > _count)
        throw new ArgumentException(Res.Argument_InvalidOffLen);

      if (count > 1 && _count > 1) {
        _version++;

          Array.Sort(_array, index, count, comparer);
      }
    }

    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ArrayList.Synchronized"]/*' />
    public static Vector2DArrayList Synchronized(Vector2DArrayList list) {
      if (list == null)
        throw new ArgumentNullException(Res.ArgumentNull_Collection);

      return new SyncList(list);
    }


    // Returns an array containing the contents of this Vector2DArrayList.
    // This requires copying the Vector2DArrayList, which is an O(n) operation.
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.ToArray"]/*' />
    public virtual Vector2D[] ToArray() {
      Vector2D[] array = new Vector2D[_count];
      // The result length equals Count, so an empty list gives a zero-length array.
      Array.Copy(_array, array, _count);
      return array;
    }

    // Sets the capacity of this ArrayList to the size of the ArrayList.
    // This method can be used to minimize an ArrayList's memory overhead
    // once it is known that no new elements will be added to the ArrayList.
    // To completely clear a ArrayList and release all memory referenced
    // by the ArrayList, execute the following statements:
    //
    // ArrayList.Clear();
    // ArrayList.TrimToSize();
    //
    /// <include file='ArrayList.uex' path='docs/doc[@for="ArrayList.TrimToSize"]/*' />
    public virtual void TrimToSize() {
      // Routed through Capacity, so an empty list ends at 16, not 0.
      Capacity = _count;
    }

    public static Vector2DArrayList Unique(Vector2DArrayList list) {
      if (list == null) throw new ArgumentNullException(Res.ArgumentNull_Collection);
      // Walks from the last item down to index 1. If IndexOf finds an equal item before position
      // i, the list holds a duplicate. Index 0 has nothing before it. The cost is quadratic in
      // Count.
      for (int i = list.Count - 1; i > 0; --i) {
        if (list.IndexOf(list[i]) < i) throw new ArgumentException(Res.ArgumentNull_Collection, Res.Arg_CollectionWithDupItemsToUniqueArrayList);
      }
      // The wrapper holds the same list, not a copy. Items added through the original reference
      // are not checked.
      return new UniqueList(list);
    }
    
    /// <summary>
    /// Used by the enumerator to catch an index outside 0.._count-1, reported as a concurrent
    /// change rather than a bad argument.
    /// </summary>
    private void ThrowIfAnotherIsBeingUpdated(int index) {
      if (index < 0 || index >= _count) {
        throw new InvalidOperationException(Res.InvalidOperation_ConcurrentOperationsNotSupported);
      }
    }

    private void ThrowIfAnotherHaveBeingUpdated(int currentVersion) {
      if (currentVersion != _version) {
        throw new InvalidOperationException(Res.InvalidOperation_EnumFailedVersion);
      }
    }

    private void ValidateCopyTo(Array array, int arrayIndex)
    {
      if (array == null)
        throw new ArgumentNullException(Res.ArgumentNull_Array);
      if (array.Rank != 1)
        throw new ArgumentException(Res.Arg_RankMultiDimNotSupported, Res.ArgumentNull_Array);
      if(arrayIndex < 0)
        throw new ArgumentOutOfRangeException(Res.ArgumentName_ArrayIndex, arrayIndex, Res.ArgumentOutOfRange_NeedNonNegNum);
      // An index equal to the array length is rejected even when nothing would be copied, so an
      // empty destination array always fails.
      if (arrayIndex >= array.Length)
        throw new ArgumentException(Res.Argument_IndexOutOfArrayBounds, Res.ArgumentName_ArrayIndex);
      // Example: a length of 10 with arrayIndex 4 leaves room for 6, so a list of 7 throws.
      if(_count > array.Length - arrayIndex)
        throw new ArgumentException(Res.Argument_ArrayTooSmall, Res.ArgumentNull_Array);
    }

    private void InternalAddCapacityForAdditionalElements(int minCapacity) {
        // Growth doubles the current length, or starts at 16 from zero. A full list of 16 grows to
        // 32. Adding 40 items to 10 items with capacity 16 needs 50, and since 32 is less than 50,
        // it jumps straight to 50.
        int newCapacity = _array.Length != 0 ? _array.Length * 2 : _defaultCapacity;
        
        if (newCapacity < minCapacity) newCapacity = minCapacity;

        Capacity = newCapacity;
    }

    /// <summary>
    /// Valid range is 0.._count-1. Slots past Count but within capacity are rejected.
    /// </summary>
    void CheckIndex(int index) {
      if (index < 0) { 
        throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_NeedNonNegNum);
      }

      if (index >= _count) {
       throw new ArgumentOutOfRangeException(Res.ArgumentOutOfRange_ArrayListInsert, index, Res.ArgumentOutOfRange_CountMustBeGreaterOrEqual);
      }
    }

    // Implements an enumerator for a ArrayList.  The enumerator uses the
    // internal version number of the list to ensure that no modifications are
    // made to the list while an enumeration is in progress.
    [Serializable]
    private sealed class Enumerator: IVector2DEnumerator, IEnumerator {
      private readonly Vector2DArrayList _collection;
      /// <summary>
      /// Snapshot of the list version. Any mutation that increments _version makes later MoveNext,
      /// Current and Reset calls throw.
      /// </summary>
      private readonly int _version;
      private int _index;

      internal Enumerator(Vector2DArrayList list) {
        _collection = list;
        _version = list._version;
        // -1 means before the first item. Current throws until MoveNext has returned true.
        _index = -1;
      }

      ///<internalonly/>
      public Vector2D Current {
        get {
          // The index check runs first, so Current before MoveNext, after the end, or after the
          // list shrank throws InvalidOperationException rather than an argument error.
          _collection.ThrowIfAnotherIsBeingUpdated(_index);
          _collection.ThrowIfAnotherHaveBeingUpdated(_version);
          return _collection[_index];
        }
      }

      object IEnumerator.Current {
          get { return Current; }
      }

      public bool MoveNext() {
        _collection.ThrowIfAnotherHaveBeingUpdated(_version);
        // Each call advances, even past the end. Once past the end it keeps returning false, and
        // Current keeps throwing.
        return (++_index < _collection.Count);
      }

      public void Reset() {
        _collection.ThrowIfAnotherHaveBeingUpdated(_version);
        _index = -1;
      }
    }

    [Serializable]
    private sealed class ReadOnlyList: Vector2DArrayList {
      private Vector2DArrayList _collection;

      internal ReadOnlyList(Vector2DArrayList l)
                : base(Tag.Default) {
        _collection = l;
      }

      protected override Vector2D[] InternalArray {
        get {
          return _collection.InternalArray;
        }
      }

      public override int Capacity {
        get {
            return _collection.Capacity;
        }
        set {
          throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
        }
      }

      public override int Count {
        get {
          return _collection.Count;
        }
      }

      public override bool IsFixedSize {
        get {
          return true;
        }
      }

      public override bool IsReadOnly {
        get {
          return true;
        }
      }

      public override bool IsSynchronized {
        get {
          return _collection.IsSynchronized;
        }
      }

      public override bool IsUniqueList {
        get {
          return _collection.IsUniqueList;
        }
      }

      public override Vector2D this[int index] {
        get {
          return _collection[index];
        }
        set {
          throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
        }
      }

      public override Object SyncRoot {
        get {
          return _collection.SyncRoot;
        }
      }

      public override int Add(Vector2D value) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void AddRange(Vector2DArrayList c) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void AddRange(Vector2D[] array) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override int BinarySearch(Vector2D value) {
        return _collection.BinarySearch(value);
      }

      public override void Clear() {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override Object Clone() {
        // Returns a read-only view over an independent copy, so it no longer follows the original.
        return new ReadOnlyList(((Vector2DArrayList)_collection.Clone()));
      }

      public override void CopyTo(Vector2D[] array) {
        _collection.CopyTo(array);
      }

      public override void CopyTo(Vector2D[] array, int index) {
        _collection.CopyTo(array, index);
      }

      public override IVector2DEnumerator GetEnumerator() {
          // The enumerator checks the wrapped list's version, so changes through the original
          // still end it.
          return _collection.GetEnumerator();
      }

      public override int IndexOf(Vector2D value) {
        return _collection.IndexOf(value);
      }

      public override void Insert(int index, Vector2D value) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Remove(Vector2D value) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void RemoveAt(int index) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void RemoveRange(int index, int count) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Reverse() {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Reverse(int index, int count) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Sort() {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Sort(IComparer comparer) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override void Sort(int index, int count, IComparer comparer) {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }

      public override Vector2D[] ToArray() {
        return _collection.ToArray();
      }

      public override void TrimToSize() {
        throw new NotSupportedException(Res.NotSupported_ReadOnlyCollection);
      }
    }

    [Serializable]
    private sealed class SyncList : Vector2DArrayList {
      private Vector2DArrayList _collection;
      private Object _root;

      internal SyncList(Vector2DArrayList list)
                : base(Tag.Default) {
        // Taking SyncRoot from the list means wrapping a wrapper shares one lock object.
        _root = list.SyncRoot;
        _collection = list;
      }

      protected override Vector2D[] InternalArray {
        get {
          lock (_root) {
            return _collection.InternalArray;
          }
        }
      }

      public override int Capacity {
        get {
          lock (_root) {
            return _collection.Capacity;
          }
        }
        set {
          lock (_root) {
            _collection.Capacity = value;
          }
        }
      }

      public override int Count {
        get {
          lock (_root) {
            return _collection.Count;
          }
        }
      }

      public override bool IsFixedSize {
        get {
          return _collection.IsFixedSize;
        }
      }

      public override bool IsReadOnly {
        get {
          return _collection.IsReadOnly;
        }
      }

      public override bool IsSynchronized {
        get {
          return true;
        }
      }

      public override bool IsUniqueList {
        get {
          return _collection.IsUniqueList;
        }
      }

      public override Vector2D this[int index] {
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

      public override Object SyncRoot {
        get {
          return _root;
        }
      }

      public override int Add(Vector2D value) {
        lock (_root) {
          return _collection.Add(value);
        }
      }

      public override void AddRange(Vector2DArrayList c) {
        lock (_root) {
          _collection.AddRange(c);
        }
      }

      public override void AddRange(Vector2D[] array) {
        lock (_root) {
          _collection.AddRange(array);
        }
      }

      public override int BinarySearch(Vector2D value) {
        lock (_root) {
          return _collection.BinarySearch(value);
        }
      }

      public override void Clear() {
        lock (_root) {
          _collection.Clear();
        }
      }

      public override Object Clone() {
        lock (_root) {
          // The clone wraps a new list, whose SyncRoot is a different lock from the original's.
          return new SyncList(((Vector2DArrayList)_collection.Clone()));
        }
      }

      public override void CopyTo(Vector2D[] array) {
        lock (_root) {
          _collection.CopyTo(array);
        }
      }

      public override void CopyTo(Vector2D[] array, int index) {
        lock (_root) {
          _collection.CopyTo(array, index);
        }
      }

      public override IVector2DEnumerator GetEnumerator() {
        lock (_root) {
          // The lock is held only while creating the enumerator. A loop that must not see changes
          // has to lock SyncRoot itself.
          return _collection.GetEnumerator();
        }
      }

      public override int IndexOf(Vector2D value) {
        lock (_root) {
          return _collection.IndexOf(value);
        }
      }

      public override void Insert(int index, Vector2D value) {
        lock (_root) {
          _collection.Insert(index, value);
        }
      }

      public override void Remove(Vector2D value) {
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

      public override Vector2D[] ToArray() {
        lock (_root) {
          return _collection.ToArray();
        }
      }

      public override void TrimToSize() {
        lock (_root) {
          _collection.TrimToSize();
        }
      }
    }

    [Serializable]
    private sealed class UniqueList : Vector2DArrayList {
      private Vector2DArrayList _collection;

      internal UniqueList(Vector2DArrayList l) : base(Tag.Default) {
        _collection = l;
      }

      protected override Vector2D[] InternalArray {
        get {
          return _collection.InternalArray;
        }
      }

      public override int Capacity {
        get {
          return _collection.Capacity;
        }
        set {
          _collection.Capacity = value;
        }
      }

      public override int Count {
        get {
          return _collection.Count;
        }
      }

      public override bool IsFixedSize {
        get {
          return _collection.IsFixedSize;
        }
      }

      public override bool IsReadOnly {
        get {
          return _collection.IsReadOnly;
        }
      }

      public override bool IsSynchronized {
        get {
          return _collection.IsSynchronized;
        }
      }

      public override bool IsUniqueList {
        get {
          return true;
        }
      }

      public override Vector2D this[int index] {
        get {
          return _collection[index];
        }
        set {
          // Putting an equal value back at its own index is allowed.
          IsUnique(index, value);
          _collection[index] = value;
        }
      }

      public override Object SyncRoot {
        get {
          return _collection.SyncRoot;
        }
      }

      public override int Add(Vector2D value) {
        IsUnique(value);
        return _collection.Add(value);
      }

      public override void AddRange(Vector2DArrayList c) {
        // All values are checked before any is added, so a rejected duplicate leaves the list
        // unchanged.
        int i = 0;
        foreach (Vector2D value in c) {
          IsUnique(value);
          if (c.IndexOf(value) < i++) throw new NotSupportedException(Res.NotSupported_SetOnUniqueArrayList);
        }
        _collection.AddRange(c);
      }

      public override void AddRange(Vector2D[] array) {
        foreach (Vector2D value in array) {
          IsUnique(value);
          if (Array.IndexOf(array, value) != Array.LastIndexOf(array, value)) throw new NotSupportedException(Res.NotSupported_SetOnUniqueArrayList);
        }
        _collection.AddRange(array);
      }

      public override int BinarySearch(Vector2D value) {
        return _collection.BinarySearch(value);
      }

      public override void Clear() {
        _collection.Clear();
      }

      public override Object Clone() {
        return new UniqueList(((Vector2DArrayList)_collection.Clone()));
      }

      public override void CopyTo(Vector2D[] array) {
        _collection.CopyTo(array);
      }

      public override void CopyTo(Vector2D[] array, int index) {
        _collection.CopyTo(array, index);
      }

      public override IVector2DEnumerator GetEnumerator() {
        return _collection.GetEnumerator();
      }

      public override int IndexOf(Vector2D value) {
        return _collection.IndexOf(value);
      }

      public override void Insert(int index, Vector2D value) {
        // The duplicate check runs before the index is validated, so a duplicate throws
        // NotSupportedException whatever the index.
        IsUnique(value);
        _collection.Insert(index, value);
      }

      public override void Remove(Vector2D value) {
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

      public override Vector2D[] ToArray() {
        return _collection.ToArray();
      }

      public override void TrimToSize() {
        _collection.TrimToSize();
      }

      /// <summary>
      /// A duplicate is reported as NotSupportedException, not ArgumentException.
      /// </summary>
      private void IsUnique(Vector2D value) {
        if (IndexOf(value) >= 0) throw new NotSupportedException(Res.NotSupported_SetOnUniqueArrayList);
      }

      /// <summary>
      /// j equal to i means the match is the slot being replaced.
      /// </summary>
      private void IsUnique(int i, Vector2D value) {
        int j = IndexOf(value);
        if (j >= 0 && j != i) throw new NotSupportedException(Res.NotSupported_SetOnUniqueArrayList);
      }
    }

    /// <summary>
    /// Gives the no-storage constructor a signature distinct from the public ones, so it cannot be
    /// confused with Vector2DArrayList(int).
    /// </summary>
    private enum Tag {
      Default
    }
  }
}
