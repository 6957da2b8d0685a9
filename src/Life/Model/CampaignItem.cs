/*
 * Campaign item base: binds a RootItem to a CampaignDefinition, registers it in the campaign group
 * and the manager's b() group, and is the protobuf base of CampaignFloatingItem.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using ProtoBuf;
    using System;

    /// <summary>
    /// protobuf-net writes CampaignFloatingItem fields as a subtype under tag 0x2747, so no
    /// CampaignItem member may reuse that tag.
    /// </summary>
    [ProtoContract, ProtoInclude(0x2747, typeof(CampaignFloatingItem))]
    public class CampaignItem : RootItem
    {
        private CampaignDefinition castedDefinition;
        private static System.Type[] types = new System.Type[] { typeof(RootItem), typeof(CampaignItem) };

        internal CampaignItem()
        {
        }

        /// <summary>
        /// Hides the base Definition with the cast form; a reference typed as RootItem still sees
        /// the base property.
        /// </summary>
        public new CampaignDefinition Definition { get { return B(); } }
        public CampaignDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (CampaignDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public CampaignItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.L();
        }

        internal override System.Type[] A()
        {
            return types;
        }

        internal override ItemManager.PersistenceType a()
        {
            // Removable, unlike the Archivable and NotPersistent items elsewhere in this model.
            return ItemManager.PersistenceType.Removable;
        }

        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                CampaignDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // An unresolved positive aO ends registration before base.a.
                    castedDefinition = itemManager.Definitions.Campaigns.A(this.aO);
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
                itemManager.b().a(this);
            }
        }
    }
}
