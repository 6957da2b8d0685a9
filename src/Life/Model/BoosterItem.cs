/*
 * Binds a RootItem to a BoosterDefinition and the manager's booster group; A(ItemManager) resolves
 * the definition from aO before registering, and B() returns it cast and cached.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    [ProtoContract]
    public sealed class BoosterItem : RootItem
    {
        private BoosterDefinition castedDefinition;
        private static System.Type[] types = new System.Type[] { typeof(RootItem), typeof(BoosterItem) };

        internal BoosterItem()
        {
        }

        /// <summary>
        /// Caches the cast only once it is non-null; a definition of another type throws
        /// InvalidCastException.
        /// </summary>
        public BoosterDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (BoosterDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public BoosterItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.e();
        }

        internal override System.Type[] A()
        {
            return types;
        }

        internal override ItemManager.PersistenceType a()
        {
            // Booster items report NotPersistent, where artifact and charge items report
            // Archivable.
            return ItemManager.PersistenceType.NotPersistent;
        }

        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                BoosterDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // A positive aO that the Boosters group cannot resolve ends the method before
                    // base.a, leaving the item unregistered.
                    castedDefinition = itemManager.Definitions.Boosters.A(this.aO);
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
                // Relies on Manager being set after base.a, since b() returns null without it and
                // this call would then throw.
                this.b().a(this);
                itemManager.b().a(this);
            }
        }
    }
}
