/*
 * Describes a booster whose item type is BoosterItem and which carries a boost factor; attaching
 * to a non-null manager runs the base step, then adds it to the booster group and the root group.
 */
using System;
using System.ComponentModel;
using Common.Serialization;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class BoosterDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(BoosterItem);
        }

        internal BoosterDefinition()
        {
        }

        /// <summary>
        /// Stored as protobuf field 18 and as property P18; the attribute and the field initializer
        /// both give 1, so a factor left out as the default reads back as 1.
        /// </summary>
        [Property(PropertyName = "P18")]
        [DefaultValue(1F)]
        [ProtoMember(18)]
        public float By
        {
            get { return internalBoostFactor; }
            internal set { internalBoostFactor = value; }
        }

        private float internalBoostFactor = 1F;

        public float Booster { get { return By; } }

        public BoosterDefinitionGroup a()
        {
            return (null == Manager) ? null : Manager.Boosters;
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
