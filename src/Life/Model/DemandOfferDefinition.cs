/*
 * Describes a demand offer with item type DemandOfferItem; attaching to a non-null manager runs
 * the base step, then adds it to the demand-offer group and the root group.
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class DemandOfferDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(DemandOfferItem);
        }

        internal DemandOfferDefinition()
        {
        }

        public DemandOfferDefinitionGroup a()
        {
            return (null == Manager) ? null : Manager.DemandOffers;
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.Roots.A(this);
            }
        }
    }
}
