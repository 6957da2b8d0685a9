/*
 * Binds a RepositoryItem to a PlayfieldDefinition. Registration resolves the definition from aO,
 * then adds the item to the playfield group, the D() group and the manager's b() group; B() casts
 * the stored definition once and caches it.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    [ProtoContract]
    public sealed class PlayfieldItem : RepositoryItem
    {
        private PlayfieldDefinition castedDefinition;
        /// <summary>
        /// RepositoryItem and RootItem precede this class in the list A() returns; the same array
        /// is handed out each time.
        /// </summary>
        private static System.Type[] types = new System.Type[] { typeof(RepositoryItem), typeof(RootItem), typeof(PlayfieldItem) };

        internal PlayfieldItem()
        {
        }

        public PlayfieldDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (PlayfieldDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public PlayfieldItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.g();
        }

        internal override System.Type[] A()
        {
            return types;
        }

        internal override ItemManager.PersistenceType a()
        {
            return ItemManager.PersistenceType.Archivable;
        }

        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                PlayfieldDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // Returns early for a positive aO with no playfield definition, so no group
                    // gets the item.
                    castedDefinition = itemManager.Definitions.Playfields.A(this.aO);
                    if (null == castedDefinition)
                    {
                        return;
                    }
                }
                base.a(itemManager);
                if ((0 < this.aO) && (itemManager != null))
                {
                    base.A(castedDefinition);
                }
                // b() goes through Manager, which must be non-null after base.a or this line
                // throws.
                this.b().a(this);
                itemManager.D().a(this);
                itemManager.b().a(this);
            }
        }
    }
}
