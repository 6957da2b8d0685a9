/*
 * Binds a RootItem to an ArtifactDefinition and the manager's artifact group; A(ItemManager)
 * resolves the definition from aO before registering, and B() returns it cast and cached.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    [ProtoContract]
    public sealed class ArtifactItem : RootItem
    {
        private ArtifactDefinition castedDefinition;
        private static System.Type[] types = new System.Type[] { typeof(RootItem), typeof(ArtifactItem) };

        internal ArtifactItem()
        {
        }

        /// <summary>
        /// Keeps the cast result after the first non-null read; a null definition is not cached,
        /// and a definition of another type throws InvalidCastException.
        /// </summary>
        public ArtifactDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (ArtifactDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public ArtifactItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.j();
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
                ArtifactDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // For a positive aO with no matching artifact definition the method returns
                    // before base.a runs, so the item joins no group.
                    castedDefinition = itemManager.Definitions.Artifacts.A(this.aO);
                    if (null == castedDefinition)
                    {
                        return;
                    }
                }
                base.a(itemManager);
                if ((0 < this.aO) && (itemManager != null))
                {
                    A(castedDefinition);
                }
                // b() returns null while Manager is unset, so this line depends on Manager being
                // non-null after base.a.
                this.b().a(this);
                itemManager.b().a(this);
            }
        }
    }
}
