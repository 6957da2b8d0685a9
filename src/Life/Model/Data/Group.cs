/*
 * Holds definitions and items in groups under a manager. DefinitionGroupCollection keeps
 * definitions in a dictionary keyed by id and guarded by one lock. It builds a sorted list and
 * per-family lists lazily and drops both on every add. ItemGroupCacheCollection queues pending
 * adds and removes and publishes read-only snapshots of live and archived items. Readers call
 * Rebuild, which merges the queues only after MarkForUpdate or when forced. Its queue lock guards
 * the queues and the dirty state, its rebuild lock lets one rebuild run at a time, and its
 * collection lock guards the published snapshots.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Common;
using Common.Collection;
using Common.Linq;

namespace Life.Model.Data
{
    /// <summary>
    /// Subclasses name their item and group types through B and b, which ItemType and GroupType
    /// return.
    /// </summary>
    public abstract class DefinitionGroupCollection<T> : GroupCollectionBase<DefinitionManager>, IDefinitionGroupCollection where T: RootDefinition
    {
        #region Synchronization

        /// <summary>
        /// Guards entryList and both caches. Monitor is reentrant, so First and GetByFamily can
        /// hold this lock and still read Entries, which takes it again on the same thread.
        /// </summary>
        protected readonly object EntryListSyncRoot = new object();

        #endregion

        /// <summary>
        /// Replaced rather than cleared on every add, so lists already handed out keep their old
        /// contents.
        /// </summary>
        IDictionary<FamilyId, List<T>> cachedByFamily = new SafeDictionary<FamilyId, List<T>>(2);

        /// <summary>
        /// Null means stale; the next read of Entries rebuilds it.
        /// </summary>
        IList<T> cachedEntityList;

        readonly EntityDefinitionDictionary<T> entryList = new EntityDefinitionDictionary<T>();

        protected DefinitionGroupCollection(DefinitionManager manager, uint id)
            : base(manager, id)
        {
        }

        public ICollection<T> Entries
        {
            get
            {
                Monitor.Enter(EntryListSyncRoot);
                try
                {
                    // Sorted once per change: after an add sets this to null, the next read sorts
                    // all entries by SortOrder again, and later reads share that same read-only
                    // list.
                    if (null == (object) cachedEntityList)
                    {
                        cachedEntityList = entryList.ToSortedList();
                    }
                    return cachedEntityList;
                }
                finally
                {
                    Monitor.Exit(EntryListSyncRoot);
                }
            }
        }

        /// <summary>
        /// A definition with a non-empty Packages list is accepted only if that list contains
        /// Manager.A(). With an empty list it is always accepted.
        /// </summary>
        internal void A(T definition)
        {
            // The package check runs before the lock is taken. A definition whose Packages list is
            // non-empty but does not contain the manager's GameVersion is dropped without error
            // and never stored.
            if (0 < definition.Packages.Count && !definition.Packages.Contains(Manager.GameVersion))
            {
                return;
            }
            DefinitionId definitionId = new DefinitionId(definition.Id);
            Monitor.Enter(EntryListSyncRoot);
            try
            {
                // An id already present is overwritten, so the last definition added for an id
                // wins and Count does not grow.
                if (entryList.ContainsKey(definitionId))
                {
                    entryList[definitionId] = definition;
                }
                else
                {
                    entryList.Add(definitionId, definition);
                }
                // Both caches are dropped after every add, overwrites included, so the next
                // Entries or GetByFamily call computes them again.
                cachedEntityList = null;
                cachedByFamily = new SafeDictionary<FamilyId, List<T>>(2);
            }
            finally
            {
                Monitor.Exit(EntryListSyncRoot);
            }
        }

        public T First
        {
            get
            {
                Monitor.Enter(EntryListSyncRoot);
                try
                {
                    // Returns the entry with the lowest SortOrder, or null when the group is
                    // empty.
                    return Enumerable.FirstOrDefault(Entries);
                }
                finally
                {
                    Monitor.Exit(EntryListSyncRoot);
                }
            }
        }

        public ICollection<T> C() { return Entries; }

        /// <summary>
        /// A, GetDefinition, Get, TryGetDefinition and Instantiate all go through the indexer: each
        /// returns the stored definition itself, not a new object, and returns null for an unknown
        /// id. C and GetAll return the same list as Entries.
        /// </summary>
        public T A(uint id) { return this[id]; }

        public T GetDefinition(uint id) { return this[id]; }

        public T Get(uint id) { return this[id]; }

        public T TryGetDefinition(uint id) { return this[id]; }

        public T Instantiate(uint id) { return this[id]; }

        public ICollection<T> GetAll() { return Entries; }

        internal void Add(T definition) { A(definition); }

        public T this[uint id]
        {
            get
            {
                T value;
                DefinitionId definitionId = new DefinitionId(id);
                Monitor.Enter(EntryListSyncRoot);
                try
                {
                    // TryGetValue leaves value null for an unknown id, so the indexer never throws
                    // on a miss.
                    entryList.TryGetValue(definitionId, out value);
                }
                finally
                {
                    Monitor.Exit(EntryListSyncRoot);
                }
                return value;
            }
        }

        public abstract Type B();
        public abstract Type b();
        /// <summary>
        /// Creates a new attribute on every call from the runtime type of the subclass.
        /// </summary>
        public GroupNameAttribute A() { return new GroupNameAttribute(GroupNameAttribute.A(GetType())); }
        public override Type ItemType { get { return B(); } }
        public override Type GroupType { get { return b(); } }

        public override int Count
        {
            // Counts stored definitions; ones dropped by the package check were never stored and
            // are not counted.
            get { return entryList.Count; }
        }

        public ICollection<T> GetByFamily(Family family)
        {

            FamilyId familyId = new FamilyId(family);
            List<T> value;
            Monitor.Enter(EntryListSyncRoot);
            try
            {
                // The first call for a family filters the sorted Entries, so the cached list is in
                // SortOrder; later calls return that same List instance until an add replaces the
                // cache.
                if (!cachedByFamily.TryGetValue(familyId, out value))
                {
                    value =
                        Enumerable.ToList(Enumerable.Where(Entries, delegate(T item) { return item.Family == familyId; }));
                    cachedByFamily.Add(familyId, value);
                }
            }
            finally
            {
                Monitor.Exit(EntryListSyncRoot);
            }
            return value;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            Monitor.Enter(EntryListSyncRoot);
            try
            {
                builder.AppendFormat(za.bhw.Wu(), base.ToString(), entryList.Count);

                // Walks the raw dictionary, so the ids appear in dictionary order rather than
                // SortOrder.
                foreach (KeyValuePair<DefinitionId, T> entry in entryList)
                {
                    builder.AppendFormat(za.bhw.WV(), entry.Value.Id);
                }
            }
            finally
            {
                Monitor.Exit(EntryListSyncRoot);
            }

            return builder.ToString();
        }
    }

    public abstract class GroupCollectionBase<T> : IGroup where T: IManagerBase
    {
        public abstract System.Type ItemType { get; }

        public abstract System.Type GroupType { get; }

        public abstract int Count { get; }

        /// <summary>
        /// The constructor is internal, so only this assembly, or one it grants internal access,
        /// can derive from this type.
        /// </summary>
        internal GroupCollectionBase(T manager, uint id)
        {
            Manager = manager;
            GroupId = new GroupId(id);
        }

        public T Manager { get; private set; }

        public GroupId GroupId { get; protected set; }
    }

    /// <summary>
    /// Callers queue changes with Add, Remove or Touch and then call MarkForUpdate; until then
    /// every reader keeps getting the previous snapshot.
    /// </summary>
    internal sealed class ItemGroupCacheCollection<T> where T: RootItem
    {
        public ItemGroupCacheCollection() : this(false)
        {
        }

        private readonly bool isCombined;
        /// <summary>
        /// Sets from the last rebuild; in this class they are read only to size the sets of the
        /// next rebuild.
        /// </summary>
        private ICollection<T> entries;
        private ICollection<T> archived;

        readonly object syncRootCollection = new object();
        readonly object syncRootRebuild = new object();
        readonly object syncRootQueue = new object();

        /// <summary>
        /// Start as the shared empty list, so readers before the first rebuild get an empty
        /// read-only collection and Rebuild has something to enumerate.
        /// </summary>
        private ICollection<T> entriesWithoutArchived = emptyList;
        private ICollection<T> entriesWithArchived = emptyList;
        /// <summary>
        /// Hash sets, so queuing an item twice has no extra effect; an item in both queues is left
        /// out at the next rebuild whatever order the calls came in, because removals win.
        /// </summary>
        private ICollection<T> queueAdd = new EnhancedHashSet<T>(2);
        private ICollection<T> queueRemove = new EnhancedHashSet<T>(2);

        /// <summary>
        /// The states only move upward, from Clean to Touched to Update, until a rebuild resets
        /// them to Clean. Add, Remove and Touch raise the state to at least Touched. Only
        /// MarkForUpdate promotes it to Update, and only Update or a forced Rebuild triggers a rebuild.
        /// </summary>
        private volatile DirtyState dirty;

        /// <summary>
        /// The first live item found by the last rebuild; existing items are checked before newly
        /// added ones.
        /// </summary>
        private T first;

        /// <summary>
        /// One read-only empty list for each closed generic type, shared by all instances of that
        /// type.
        /// </summary>
        private static readonly ICollection<T> emptyList = new ReadOnlyList<T>(new List<T>(1));

        public ItemGroupCacheCollection(bool combined)
        {
            isCombined = combined;
        }

        public T First
        {
            get
            {
                // Rebuild returns at once unless the state is Update; after it, only the snapshot
                // reference is read under the collection lock.
                Rebuild();
                Monitor.Enter(syncRootCollection);
                try
                {
                    return first;
                }
                finally
                {
                    Monitor.Exit(syncRootCollection);
                }
            }
        }

        public ICollection<T> Entries
        {
            get
            {
                Rebuild();
                Monitor.Enter(syncRootCollection);
                try
                {
                    return entriesWithoutArchived;
                }
                finally
                {
                    Monitor.Exit(syncRootCollection);
                }
            }
        }

        public ICollection<T> AllEntries
        {
            get
            {
                Rebuild();
                Monitor.Enter(syncRootCollection);
                try
                {
                    return entriesWithArchived;
                }
                finally
                {
                    Monitor.Exit(syncRootCollection);
                }
            }
        }

        internal ICollection<T> RebuiltAllEntries
        {
            get
            {
                // Forces a rebuild even when the state is only Touched or Clean, so every queued
                // change is merged before the snapshot is returned.
                Rebuild(true);
                Monitor.Enter(syncRootCollection);
                try
                {
                    return entriesWithArchived;
                }
                finally
                {
                    Monitor.Exit(syncRootCollection);
                }
            }
        }

        internal void MarkForUpdate()
        {

            Monitor.Enter(syncRootQueue);
            try
            {
                // Only Touched is promoted: on Clean nothing is queued and nothing happens, and
                // Update is already set.
                if (DirtyState.Touched == dirty)
                {
                    dirty = DirtyState.Update;
                }
            }
            finally
            {
                Monitor.Exit(syncRootQueue);
            }
        }

        internal void Add(T item)
        {

            Monitor.Enter(syncRootQueue);
            try
            {
                // The < comparison relies on the enum's numeric order; the state is only ever
                // raised here, so a pending Update stays Update.
                if (dirty < DirtyState.Touched)
                {
                    dirty = DirtyState.Touched;
                }

                queueAdd.Add(item);
            }
            finally
            {
                Monitor.Exit(syncRootQueue);
            }
        }

        internal void Touch()
        {

            Monitor.Enter(syncRootQueue);
            try
            {
                // Requests a new split of the existing items without queuing a change; a following
                // MarkForUpdate makes the next Rebuild run b() on every item again.
                if (dirty < DirtyState.Touched)
                {
                    dirty = DirtyState.Touched;
                }
            }
            finally
            {
                Monitor.Exit(syncRootQueue);
            }
        }

        internal void Remove(T item)
        {

            Monitor.Enter(syncRootQueue);
            try
            {
                if (dirty < DirtyState.Touched)
                {
                    dirty = DirtyState.Touched;
                }

                queueRemove.Add(item);
            }
            finally
            {
                Monitor.Exit(syncRootQueue);
            }
        }

        internal void Rebuild(bool force = false)
        {

            // Unlocked fast check of the volatile field. It is repeated under the rebuild lock
            // because another thread may have finished a rebuild in the meantime.
            if (dirty >= DirtyState.Update || force)
            {
                Monitor.Enter(syncRootRebuild);
                try
                {
                    if (dirty < DirtyState.Update && !force)
                    {
                        return;
                    }

                    ICollection<T> addEntries;
                    ICollection<T> removeEntries;

                    Monitor.Enter(syncRootQueue);
                    try
                    {
                        // The queues are swapped for fresh sets and the state reset to Clean in
                        // one step under the queue lock. Anything queued while the merge below
                        // runs goes into the new queues and marks the state Touched for the next
                        // rebuild.
                        addEntries = queueAdd;
                        removeEntries = queueRemove;

                        queueAdd = new EnhancedHashSet<T>(2);
                        queueRemove = new EnhancedHashSet<T>(2);

                        dirty = DirtyState.Clean;
                    }
                    finally
                    {
                        Monitor.Exit(syncRootQueue);
                    }

                    // A sizing hint only: the previous live count plus queued adds, so 10 live
                    // items and 3 adds give 13; removals are not subtracted.
                    EnhancedHashSet<T> newEntries = new EnhancedHashSet<T>(((null != entries && 0 < entries.Count) ? entries.Count : 0) + addEntries.Count);
                    EnhancedHashSet<T> newArchived = new EnhancedHashSet<T>((null != archived && 0 < archived.Count) ? archived.Count : 0);

                    T firstEntry = null;

                    // Existing items are split again on every rebuild, so an item whose b() result
                    // has changed moves between the live and archived sets.
                    foreach (T entry in entriesWithArchived)
                    {
                        if (removeEntries.Contains(entry))
                        {
                            continue;
                        }

                        // Items for which b() is false go to the live set and can become first;
                        // the rest go to the archived set.
                        if (!entry.b())
                        {
                            if (null == firstEntry)
                            {
                                firstEntry = entry;
                            }

                            newEntries.Add(entry);
                        }
                        else
                        {
                            newArchived.Add(entry);
                        }
                    }

                    // Added items are processed after the existing ones, so first comes from them
                    // only when no existing item qualified.
                    foreach (T entry in addEntries)
                    {
                        if (removeEntries.Contains(entry))
                        {
                            continue;
                        }

                        if (!entry.b())
                        {
                            if (null == firstEntry)
                            {
                                firstEntry = entry;
                            }

                            newEntries.Add(entry);
                        }
                        else
                        {
                            newArchived.Add(entry);
                        }
                    }

                    // Trimmed to their final size because these sets are kept until the next
                    // rebuild.
                    newArchived.TrimExcess();
                    newEntries.TrimExcess();

                    archived = newArchived;
                    entries = newEntries;

                    // Readers take this lock only to read the references, so they never wait on
                    // the merge above, and each sees either the whole old snapshot or the whole
                    // new one.
                    Monitor.Enter(syncRootCollection);
                    try
                    {
                        entriesWithoutArchived = new ReadOnlyEnhancedHashSet<T>(newEntries);
                        // Wraps both new sets together; the next Rebuild enumerates this view as
                        // its source of existing items.
                        entriesWithArchived = new ReadOnlyUnionEnumerable<T>(new ICollection<T>[] {newArchived, newEntries});
                        first = firstEntry;
                    }
                    finally
                    {
                        Monitor.Exit(syncRootCollection);
                    }
                }
                finally
                {
                    Monitor.Exit(syncRootRebuild);
                }
            }
        }
    }
}
