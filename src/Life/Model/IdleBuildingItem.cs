/*
 * Binds a TileObjectItem to an IdleBuildingDefinition. Registration resolves the definition from
 * aO, then adds the item to the idle-building group, the G() group and the manager's b() group in
 * that order; B() returns the definition cast once and cached.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    [ProtoContract]
    public sealed class IdleBuildingItem : TileObjectItem
    {
        private IdleBuildingDefinition castedDefinition;
        /// <summary>
        /// Type chain TileObjectItem, RootItem, then this class; A() returns this shared array.
        /// </summary>
        private static System.Type[] types = new System.Type[] { typeof(TileObjectItem), typeof(RootItem), typeof(IdleBuildingItem) };

        internal IdleBuildingItem()
        {
        }

        public IdleBuildingDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (IdleBuildingDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public IdleBuildingItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.c();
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
                IdleBuildingDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // An unresolved positive aO stops here, before base.a and before any group
                    // sees the item.
                    castedDefinition = itemManager.Definitions.IdleBuildings.A(this.aO);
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
                // Needs Manager set after base.a; b() yields null otherwise and this call throws.
                this.b().a(this);
                itemManager.G().a(this);
                itemManager.b().a(this);
            }
        }
    }
}
