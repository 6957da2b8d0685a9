/*
 * Keeps a per-type registry of items in two dictionaries keyed by ItemId and guarded by SyncRoot:
 * EntryList for active items and ArchiveList for archived ones. Alongside them it keeps two cache
 * layers: cachedCombined for each item accepted by a(T0), and cachedByDefinition with one cache
 * per positive aO value. Registration through a(T0) reports item.an to the manager, picks a
 * storage path by persistence type, then adds the stored reference to the caches and raises an
 * AddEntry event. A(uint) moves an entry into ArchiveList and only touches the caches, while
 * a(uint) removes the item from both dictionaries and both caches. The query methods read the
 * caches rather than the dictionaries, and D() resets all four stores together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;

namespace Life.Model.Data
{
    /// <summary>
    /// 単一タイプのItem集合を扱うクラス。
    /// </summary>
    /// <typeparam name="T0">RootItemのサブクラスを指定すること。</typeparam>
    public abstract class ItemGroupCollection<T0> : GroupCollectionBase<ItemManager>, IItemGroupCollection, IEnumerable<T0> where T0 : RootItem
    {
        /// <summary>
        /// 固有タイプIDが一致しているかチェックしています。
        /// </summary>
        /// <returns>一致しているときtrue;さもなくばfalse.</returns>
        private static bool IdCheck(RootItem item)
        {
            // This is an exact runtime type match, so an instance of a subclass of T0 fails it and
            // is dropped by the interface listings that use it.
            return item.GetType() == typeof(T0);
        }

        #region "Fields & Properties"

        /// <summary>
        /// このコレクションの永続化タイプ。
        /// </summary>
        public abstract ItemManager.PersistenceType PersistenceType { get; }

        // Item and Archive collections
        protected readonly object SyncRoot = new object();
        /// <summary>
        /// Count reports only this dictionary.
        /// </summary>
        protected readonly IDictionary<ItemId, T0> EntryList = new Dictionary<ItemId, T0>();
        /// <summary>
        /// Items reach this dictionary through GetSafeItemRef or through a move by A(uint).
        /// Contains and the indexer search it after EntryList.
        /// </summary>
        protected readonly IDictionary<ItemId, T0> ArchiveList = new Dictionary<ItemId, T0>();
        /// <summary>
        /// Each access in this class indexes it directly with a DefinitionId and never calls Add
        /// first. Items whose aO is zero bypass it.
        /// </summary>
        private readonly IDictionary<DefinitionId, ItemGroupCacheCollection<T0>> cachedByDefinition = new Common.Collection.SafeAutoDictionary<DefinitionId, ItemGroupCacheCollection<T0>>();
        /// <summary>
        /// This field is not readonly because D() replaces it with a fresh instance instead of
        /// clearing it.
        /// </summary>
        private ItemGroupCacheCollection<T0> cachedCombined = new ItemGroupCacheCollection<T0>(true);

        protected ItemGroupCollection(ItemManager manager, uint groupId)
            : base(manager, groupId)
        {
        }

        /// <summary>
        /// アーカイブ可能なアイテムかチェックします。
        /// </summary>
        protected bool IsArchivable(RootItem item)
        {
            // Only Archivable passes. GetSafeItemRef uses this to refuse items with a true b()
            // result, and A(uint) uses it to refuse moves.
            return item.a() == ItemManager.PersistenceType.Archivable;
        }

        /// <summary>
        /// 子クラスから要求されていたItemの参照を安全にフェッチします。
        /// </summary>
        protected virtual T0 GetSafeItemRef(T0 item)
        {
            ItemId itemId = new ItemId(item.an);

            // A true item.b() routes the item to ArchiveList, otherwise it goes to EntryList. In
            // either case an existing entry with the same ItemId is overwritten, so the last
            // registration wins.
            if (item.b())
            {
                if (!this.IsArchivable(item))
                {
                    // Returning default makes a(T0) skip both the caching and the AddEntry event
                    // for this item.
                    return default(T0);
                }

                lock (this.SyncRoot)
                {
                    if (!this.ArchiveList.ContainsKey(itemId))
                    {
                        this.ArchiveList.Add(itemId, item);
                    }
                    else
                    {
                        this.ArchiveList[itemId] = item;
                    }
                }
            }
            else
            {
                lock (this.SyncRoot)
                {
                    if (!this.EntryList.ContainsKey(itemId))
                    {
                        this.EntryList.Add(itemId, item);
                    }
                    else
                    {
                        this.EntryList[itemId] = item;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// ユニーク・アイテムの参照を取得、取得に失敗した場合は新規登録します。
        /// </summary>
        /// <returns>T0</returns>
        protected internal virtual T0 GetUniqueRemovableItemRef(T0 item)
        {
            ItemId itemId = new ItemId(item.an);

            lock (this.SyncRoot)
            {
                // This is a linear scan under the lock. The first entry sharing the incoming
                // item's aO is returned in place of the new item, so this path never adds a second
                // entry for an aO already present.
                foreach (var entryItem in this.EntryList)
                {
                    if (entryItem.Value.aO == item.aO)
                    {
                        return entryItem.Value;
                    }
                }

                // This is reached only when no entry shares aO. The new item is stored under its
                // own ItemId and returned.
                this.EntryList.Add(itemId, item);
            }

            return item;
        }

        /// <summary>
        /// 唯一のアイテムのキャッシュを取得します。
        /// </summary>
        public T0 UniqueItem
        {
            get
            {
                // This reads the first item of the combined cache, which spans all cached items
                // and is not limited to one definition.
                return this.cachedCombined.First;
            }
        }

        #endregion

        #region "IItemGroupCollection メンバ"

        System.Collections.IList IItemGroupCollection.C()
        {
            // Only active items of the exact type are listed; the list is a snapshot copy.
            var entries = from i in this.cachedCombined.RebuiltAllEntries where !i.b() && IdCheck(i) select i;

            return entries.ToList();
        }

        IEnumerable<RootItem> IItemGroupCollection.A(bool onlyInCategory)
        {
            // Both branches return a deferred query over AllEntries that runs only when the caller
            // enumerates it. Passing true also drops items whose runtime type is not exactly T0.
            if (onlyInCategory)
            {
                return from i in this.cachedCombined.AllEntries.Cast<RootItem>() where IdCheck(i) select i;
            }
            else
            {
                return this.cachedCombined.AllEntries.Cast<RootItem>();
            }
        }

        void IItemGroupCollection.c()
        {
            lock (this.SyncRoot)
            {
                // Every per-definition cache and then the combined cache are flagged inside one
                // locked step.
                foreach (var def in this.cachedByDefinition)
                {
                    def.Value.MarkForUpdate();
                }

                this.cachedCombined.MarkForUpdate();
            }
        }

    	void IItemGroupCollection.D()
        {
            lock (this.SyncRoot)
            {
                this.EntryList.Clear();
                this.ArchiveList.Clear();
                this.cachedCombined = new ItemGroupCacheCollection<T0>(true);
                this.cachedByDefinition.Clear();
            }
        }

        #endregion

        #region "IGroup メンバ"

        /// <summary>
        /// インスタンスのコレクションを登録します。
        /// </summary>
        internal void a(T0 item)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }

            // The manager is notified of the instance ID before any storage happens, so the call
            // runs even when the item is refused later.
            base.Manager.A(item.an);

            T0 cachedItem = default(T0);

            // 内包しているものが決まっている場合は先に需要可能ストレージを参照する。
            if (item.a() == ItemManager.PersistenceType.UniqueRemovable)
            {
                // Example: an entry with an=5 and aO=3 already exists, and an item with an=7 and
                // aO=3 is registered. The call returns the an=5 item, and since 5 differs from 7,
                // cachedItem stays default, so the new item is neither cached nor announced.
                T0 itm = this.GetUniqueRemovableItemRef(item);
                if (itm.an == item.an)
                {
                    cachedItem = itm;
                }
            }
            else
            {
                cachedItem = this.GetSafeItemRef(item);
            }

            // 有効になったアイテムである場合、参照をキャッシュする処理。
            if (null != cachedItem)
            {
                // Only a positive aO gets a per-definition cache entry. An item whose aO is zero
                // still goes into the combined cache below.
                if (0 < cachedItem.aO)
                {
                    DefinitionId definitionId = new DefinitionId(cachedItem.aO);

                    this.cachedByDefinition[definitionId].Add(cachedItem);
                }

                this.cachedCombined.Add(cachedItem);
                // The event is raised after both caches hold the item, so handlers that read the
                // caches see it.
                base.Manager.A(ItemManager.Event.AddEntry, typeof(T0), cachedItem);
            }
        }

        /// <summary>
        /// 指定IDのアイテムが登録されているか確認します。
        /// </summary>
        /// <param name="id">アイテムID</param>
        /// <returns>登録されているときtrue;さもなくばfalse.</returns>
        public bool Contains(uint id)
        {
            ItemId itemId = new ItemId(id);

            lock (this.SyncRoot)
            {
                // Both dictionaries are checked, so archived items count as contained even though
                // Count excludes them.
                return this.EntryList.ContainsKey(itemId) || this.ArchiveList.ContainsKey(itemId);
            }
        }

        public T0 this[uint instanceId]
        {
            get
            {
                ItemId itemId = new ItemId(instanceId);

                lock (this.SyncRoot)
                {
                    T0 ret;

                    // EntryList is checked first, so an ID present in both dictionaries returns
                    // the active item. An unknown ID returns default.
                    if (this.EntryList.TryGetValue(itemId, out ret))
                    {
                        return ret;
                    }

                    if (this.ArchiveList.TryGetValue(itemId, out ret))
                    {
                        return ret;
                    }
                }

                return default(T0);
            }
        }

        /// <summary>
        /// 登録されているアイテムの数を返す.
        /// </summary>
        /// <returns>登録されているアイテムの数</returns>
        public override int Count
        {
            // This reads only EntryList and takes no lock, so archived items are not counted.
            get { return this.EntryList.Count; }
        }

        /// <summary>
        /// アーカイブ状態にする。
        /// </summary>
        /// <returns>実行に成功した場合はタイプ</returns>
        public Type A(uint instanceId)
        {
            T0 removed = default(T0);
            ItemId itemId = new ItemId(instanceId);

            lock (this.SyncRoot)
            {
                T0 itm;
                if (this.EntryList.TryGetValue(itemId, out itm))
                {

                    // An active item that is not archivable stays in EntryList, and the method
                    // returns null.
                    if (!this.IsArchivable(itm))
                    {
                        return null;
                    }

                    try
                    {
                        // The item is added to ArchiveList before it is removed from EntryList. If
                        // the Add throws, for example for an ID already archived, the entry stays
                        // active, the catch logs it, and removed stays default, so the method
                        // returns null.
                        this.ArchiveList.Add(itemId, itm);

                        if (this.EntryList.Remove(itemId))
                        {
                            removed = itm;
                        }
                    }
                    catch
                    {
                        Log.Severe(new StackTrace().ToString(), "Failed to move: isn't not compatible. Instance ID: " + instanceId + ". Archivable Type: " + typeof(T0));
                    }
                }
            }

            // The cache work runs outside the lock. The item is still held in ArchiveList, so the
            // caches are only touched rather than stripped of it, and the item type is returned to
            // signal success.
            if (null != (RootItem)removed)
            {
                if (0 < removed.aO)
                {
                    DefinitionId defId = new DefinitionId(removed.aO);
                    this.cachedByDefinition[defId].Touch();
                }

                this.cachedCombined.Touch();

                return typeof(T0);
            }

            return null;
        }

        /// <summary>
        /// アイテムを削除します。
        /// </summary>
        public Type a(uint instanceId)
        {
            T0 removed = default(T0);
            ItemId itemId = new ItemId(instanceId);

            lock (this.SyncRoot)
            {
                T0 itm;
                // The ID is removed from each dictionary that holds it. When both hold it, removed
                // ends up referring to the ArchiveList instance.
                if (this.EntryList.TryGetValue(itemId, out itm))
                {
                    if (this.EntryList.Remove(itemId))
                    {
                        removed = itm;
                    }
                }

                if (this.ArchiveList.TryGetValue(itemId, out itm))

                    if (this.ArchiveList.Remove(itemId))
                    {
                        removed = itm;
                    }
            }

            if (null != (RootItem)removed)
            {
                if (0 < removed.aO)
                {
                    DefinitionId defId = new DefinitionId(removed.aO);
                    // Unlike A(uint), this removes the item from the caches because it has left
                    // both dictionaries. A null return means the ID was in neither dictionary.
                    this.cachedByDefinition[defId].Remove(removed);
                }

                this.cachedCombined.Remove(removed);

                return typeof(T0);
            }

            return null;
        }

        #endregion

        #region "キャッシュ ゲッター メソッド"

        /// <summary>
        /// アイテムの有効なインデックスを取得します。
        /// </summary>
        public ICollection<T0> GetIndexedValidItems()
        {
            // This returns the same Entries collection that GetEnumerator walks.
            return this.cachedCombined.Entries;
        }

        /// <summary>
        /// アーカイブ済みのアイテムのインデックスを取得します。
        /// </summary>
        public ICollection<T0> GetIndexedArchiveItems()
        {
            // This returns AllEntries of the combined cache, the same source that the interface
            // method A(bool) reads.
            return this.cachedCombined.AllEntries;
        }

        #endregion

        #region "工程中 メソッド"

        public T0 C(RootDefinition definition)
        {
            // This passes definition.X to the uint overload, which reads the first item of that
            // definition's cache.
            return this.C(definition.X);
        }

        public ICollection<T0> A(RootDefinition definition, bool archived = false)
        {
            return this.GetItemsFromDefinition(definition.X, archived);
        }

        public ICollection<T0> A(uint definitionId, bool archived) { return this.GetItemsFromDefinition(definitionId, archived); }


        /// <summary>
        /// 定義IDに対応するアイテムを取得します。
        /// </summary>
        public T0 ItemById(uint definitionId) { return C(definitionId); }

        public T0 C(uint definitionId)
        {
            return this.GetCachedFromDefinition(definitionId);
        }

        /// <summary>
        /// 定義IDに対応するアイテムのインデックスを取得します。
        /// </summary>
        public ICollection<T0> GetItemsFromDefinition(uint definitionId, bool archived = false)
        {
            // A true archived value selects AllEntries of the definition's cache, and false
            // selects Entries.
            if (archived)
            {
                return this.GetIndexedArchivedItemsFromDef(definitionId);
            }

            return this.GetIndexedValidItemsFromDef(definitionId);
        }

        /// <summary>
        /// アイテムの有効なインデックスを取得します。
        /// </summary>
        ICollection<T0> GetIndexedValidItemsFromDef(uint definitionId)
        {
            DefinitionId def = new DefinitionId(definitionId);
            return this.cachedByDefinition[def].Entries;
        }

        /// <summary>
        /// アーカイブ済みのアイテムのインデックスを取得します。
        /// </summary>
        ICollection<T0> GetIndexedArchivedItemsFromDef(uint definitionId)
        {
            DefinitionId def = new DefinitionId(definitionId);
            return this.cachedByDefinition[def].AllEntries;
        }

        /// <summary>
        /// 唯一のアイテムのキャッシュを取得します。
        /// </summary>
        T0 GetCachedFromDefinition(uint definitionId)
        {
            DefinitionId def = new DefinitionId(definitionId);
            // ItemById and both C overloads end here and read only the first item of this cache.
            return this.cachedByDefinition[def].First;
        }

        #endregion

        #region "overrides メソッド"

        /// <summary>
        /// 現在の状態を取得できるデバッグ用メソッド
        /// </summary>
        public override string ToString()
        {
            StringBuilder valueStringBuilder = new StringBuilder();

            lock (this.SyncRoot)
            {
                // The header is followed by one line per active entry's an. ArchiveList is not
                // listed.
                valueStringBuilder.AppendFormat("{0} entries(on memory / ItemManager.collection fetched by the query).\r\n", base.ToString(), this.EntryList.Count);

                foreach (var entryItem in this.EntryList)
                {
                    valueStringBuilder.AppendFormat("{0}\r\n", entryItem.Value.an);
                }
            }

            return valueStringBuilder.ToString();
        }

        #endregion

        #region "IEnumerable 実装"

        public IEnumerator<T0> GetEnumerator()
        {
            // This enumerates the cache rather than EntryList and takes no lock while doing so.
            return this.cachedCombined.Entries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
