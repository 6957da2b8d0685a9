/*
 * Describes an offer with item type OfferItem; attaching to a non-null manager runs the base step,
 * then adds it to the group from a() and to the manager's root group through
 * DefinitionManager.a().
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class OfferDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(OfferItem);
        }

        internal OfferDefinition()
        {
        }

        public OfferDefinitionGroup a()
        {
            return (null == B()) ? null : B().f();
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.a().A(this);
            }
        }
    }
}
