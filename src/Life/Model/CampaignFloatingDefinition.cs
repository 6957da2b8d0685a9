/*
 * Describes a floating campaign with item type CampaignFloatingItem; attaching to a non-null
 * manager adds it to three groups (the floating-campaign group, the general campaign group and the
 * root group), so a lookup through any of them finds it.
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class CampaignFloatingDefinition : CampaignDefinition
    {
        public override Type A()
        {
            return typeof(CampaignFloatingItem);
        }

        internal CampaignFloatingDefinition()
        {
        }

        public CampaignFloatingDefinitionGroup a()
        {
            return (null == Manager) ? null : Manager.CampaignsFloating;
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.Campaigns.A(this);
                manager.Roots.A(this);
            }
        }
    }
}
