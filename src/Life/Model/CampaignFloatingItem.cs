/*
 * Binds a CampaignItem to a CampaignFloatingDefinition. Registration puts the item into the
 * floating-campaign group, the campaign group and the manager's b() group, in that order, and B()
 * returns the definition cast once and cached.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    [ProtoContract]
    public sealed class CampaignFloatingItem : CampaignItem
    {
        private CampaignFloatingDefinition castedDefinition;
        /// <summary>
        /// Lists CampaignItem and RootItem before this class; A() returns this one shared array on
        /// every call.
        /// </summary>
        private static System.Type[] types = new System.Type[] { typeof(CampaignItem), typeof(RootItem), typeof(CampaignFloatingItem) };

        internal CampaignFloatingItem()
        {
        }

        public CampaignFloatingDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (CampaignFloatingDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public CampaignFloatingItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.l();
        }

        internal override System.Type[] A()
        {
            return types;
        }

        internal override ItemManager.PersistenceType a()
        {
            return ItemManager.PersistenceType.NotPersistent;
        }

        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                CampaignFloatingDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // A positive aO missing from CampaignsFloating returns before base.a, so none
                    // of the three groups receive the item.
                    castedDefinition = itemManager.Definitions.CampaignsFloating.A(this.aO);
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
                this.b().a(this);
                // This override replaces CampaignItem's registration without calling it, so it
                // joins L() itself; L() is the accessor CampaignItem.b() calls on Manager.
                itemManager.L().a(this);
                itemManager.b().a(this);
            }
        }
    }
}
