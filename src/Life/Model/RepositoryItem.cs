/*
 * Models a repository whose contents sit in two ItemCollection stocks. The persistent stock stores
 * its member ids as a uint array; the floating stock has no ProtoMember here. Readers get both
 * stocks through EnumerateStock as one read-only union, persistent stock first. Attaching to an
 * ItemManager works in this order: look up the repository definition, attach through the base
 * class, apply the definition, then pass the item to the repository group and to itemManager.b().
 */
using Common;
using Common.Collection;
using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Life.Model.Data;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Life.Model
{
    /// <summary>
    /// ProtoInclude 10017 lets a PlayfieldItem be stored and read back as a RepositoryItem subtype.
    /// The tag must stay unique among the types included here.
    /// </summary>
    [ProtoContract, ProtoInclude(10017, typeof(PlayfieldItem))]
    public class RepositoryItem : RootItem
    {
        /// <summary>
        /// Created on first access and carries no ProtoMember.
        /// </summary>
        private ItemCollection<RootItem> internalFloatingStock;

        private RepositoryDefinition castedDefinition;

        private ItemCollection<RootItem> internalPersistentStock;

        /// <summary>
        /// Starts empty, not null, so PersistentStock can seed its collection even before any id
        /// array has been set.
        /// </summary>
        private uint[] internalPersistentStockIds = new uint[0];

        static Type[] types = new Type[]
{
    typeof(RootItem),
    typeof(RepositoryItem)
};

        public ItemCollection<RootItem> FloatingStock
        {
            get
            {
                if (null == this.internalFloatingStock)
                {
                    this.internalFloatingStock = new ItemCollection<RootItem>(this);
                }
                return this.internalFloatingStock;
            }
        }

        internal RepositoryItem()
        {
        }

        /// <summary>
        /// Same result as Items and EnumerateStock.
        /// </summary>
        public ICollection<RootItem> D() { return EnumerateStock(); }

        public ICollection<RootItem> Items { get { return EnumerateStock(); } }

        /// <summary>
        /// Builds a new union object on each call: persistent stock first, then floating.
        /// </summary>
        public ICollection<RootItem> EnumerateStock()
        {
            return new ReadOnlyUnionEnumerable<RootItem>(new IEnumerable<RootItem>[]
            {
                this.PersistentStock,
                this.FloatingStock
            });
        }

        /// <summary>
        /// Null returns false without checking either stock. Other items are looked up in the
        /// persistent stock first, and both stocks are created if missing.
        /// </summary>
        public bool Contains(RootItem item)
        {
            return null != item && (this.PersistentStock.Contains(item) || this.FloatingStock.Contains(item));
        }

        public new RepositoryDefinition Definition { get { return CastedDefinition; } }
        /// <summary>
        /// Casts once and caches the result, the same way as in the quest item. A definition of
        /// another type throws InvalidCastException.
        /// </summary>
        public RepositoryDefinition CastedDefinition
        {
            get
            {
                if (null == this.castedDefinition)
                {
                    this.castedDefinition = (RepositoryDefinition)this.definition;
                }
                return this.castedDefinition;
            }
        }

        public RepositoryItemGroup RepositoryItemGroup
        {
            get
            {
                return (base.Manager != null) ? base.Manager.D() : null;
            }
        }

        internal override Type[] A() => GetTypes();
        internal Type[] GetTypes()
        {
            return RepositoryItem.types;
        }

        internal override ItemManager.PersistenceType a()
        {
            return ItemManager.PersistenceType.Archivable;
        }

        /// <summary>
        /// Same order as the quest attach. A failed lookup for a nonzero base.aO returns before
        /// base.a runs, and RepositoryItemGroup is read only after it.
        /// </summary>
        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                RepositoryDefinition definition = null;
                if (0u < base.aO)
                {
                    definition = itemManager.Definitions.Repositories.A(base.aO);
                    if (null == definition)
                    {
                        return;
                    }
                }
                base.a(itemManager);
                if (0u < base.aO && itemManager != null)
                {
                    base.A(definition);
                }
                this.RepositoryItemGroup.a(this);
                itemManager.b().a(this);
            }
        }

        /// <summary>
        /// On first access, the collection is seeded from the id array held at that moment. Arrays
        /// set through PersistentStockIdsInternal after that do not reach the collection.
        /// </summary>
        public ItemCollection<RootItem> PersistentStock
        {
            get
            {
                if (null == this.internalPersistentStock)
                {
                    this.internalPersistentStock = new ItemCollection<RootItem>(this);
                    this.internalPersistentStock.SetIdList(this.internalPersistentStockIds);
                }
                return this.internalPersistentStock;
            }
        }

        /// <summary>
        /// Tag 36. The getter refreshes the cached array from the collection and returns null when
        /// the stock is empty, which matches DefaultValue null. For example, ids {4, 9} come back
        /// as they are, while an empty stock gives null.
        /// </summary>
        [ProtoMember(36), DefaultValue(null), Property(PropertyName = "P36")]
        internal uint[] PersistentStockIdsInternal
        {
            get
            {
                this.internalPersistentStockIds = this.PersistentStock.GetIdList();
                if (this.internalPersistentStockIds.Length == 0)
                {
                    return null;
                }
                return this.internalPersistentStockIds;
            }
            set
            {
                this.internalPersistentStockIds = value;
            }
        }
    }
}
