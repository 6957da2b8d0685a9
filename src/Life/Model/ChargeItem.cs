/*
 * Charge item holding a charged amount, a charged definition id, a source item id and a nullable
 * bailment flag, each exposed as a property tagged for both protobuf-net and Common.Serialization.
 * The internal properties Co, CP, Cp and CQ write their fields silently, which is the path
 * protobuf-net takes when loading; the public setters write through them and then, if a Manager is
 * attached, call Manager.A with ItemManager.Event.UpdatedValue, the item's type list, the Property
 * id and the new value. Registration follows the other items: resolve the ChargeDefinition from
 * aO, then join the charge group and the manager's b() group.
 */
namespace Life.Model
{
    using Common.Serialization;
    using Life.Model.Data;
    using ProtoBuf;
    using System;
    using System.ComponentModel;

    [ProtoContract]
    public sealed class ChargeItem : RootItem
    {
        private ChargeDefinition castedDefinition;
        /// <summary>
        /// Starts at 0, matching DefaultValue(0L), so a zero amount is left out by protobuf-net and
        /// still reads back as 0.
        /// </summary>
        private long internalChargedAmount;
        private uint internalChargedDefinitionId;
        private uint internalChargeSourceItemId;
        /// <summary>
        /// Bailment starts as true to match DefaultValue(true); null is a third state in memory only:
        /// it is not saved, so it loads back as true, which the charge group counts it as anyway.
        /// </summary>
        private bool? internalIsBailment = true;
        private static System.Type[] types = new System.Type[] { typeof(RootItem), typeof(ChargeItem) };

        internal ChargeItem()
        {
        }

        /// <summary>
        /// The cast is cached after the first non-null read; another definition type throws
        /// InvalidCastException.
        /// </summary>
        public ChargeDefinition B()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (ChargeDefinition)this.definition;
            }
            return this.castedDefinition;
        }

        public ChargeItemGroup b()
        {
            return (((EntityItemBase)this).Manager == null) ? null : ((EntityItemBase)this).Manager.E();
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
                ChargeDefinition castedDefinition = null;
                if (0 < this.aO)
                {
                    // A positive aO without a matching Charges definition returns before base.a
                    // and leaves the item out of every group.
                    castedDefinition = itemManager.Definitions.Charges.A(this.aO);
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

        [DefaultValue(0L), Common.Serialization.Property(PropertyName="P155"), ProtoMember(0x9b)]
        internal long Co
        {
            get
            {
                return this.internalChargedAmount;
            }
            set
            {
                this.internalChargedAmount = value;
            }
        }

        public long c()
        {
            return this.Co;
        }

        /// <summary>
        /// The event fires only when a Manager is attached; a detached item still keeps the new
        /// amount.
        /// </summary>
        public void a(long value)
        {
            this.Co = value;
            // this.A() passes the shared types array, so the manager receives RootItem and
            // ChargeItem as the item's type chain.
            if (((EntityItemBase)this).Manager != null)
            {
                ((EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.ChargeChargedAmount, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P156"), DefaultValue(0), ProtoMember(0x9c)]
        internal uint CP
        {
            get
            {
                return this.internalChargedDefinitionId;
            }
            set
            {
                this.internalChargedDefinitionId = value;
            }
        }

        public uint d()
        {
            return this.CP;
        }

        /// <summary>
        /// a(5) with a literal binds here rather than to a(long): a non-negative int constant
        /// converts to both, and uint is the better target because uint converts to long but not
        /// back. A non-constant int goes to a(long).
        /// </summary>
        public void a(uint value)
        {
            this.CP = value;
            if (((EntityItemBase)this).Manager != null)
            {
                ((EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.ChargeChargedDefinitionId, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P157"), ProtoMember(0x9d), DefaultValue(0)]
        internal uint Cp
        {
            get
            {
                return this.internalChargeSourceItemId;
            }
            set
            {
                this.internalChargeSourceItemId = value;
            }
        }

        public uint e()
        {
            return this.Cp;
        }

        /// <summary>
        /// b(uint) sets the source item id, while b() with no argument returns the charge group;
        /// the two share only the name.
        /// </summary>
        public void b(uint value)
        {
            this.Cp = value;
            if (((EntityItemBase)this).Manager != null)
            {
                ((EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.ChargeChargeSourceItemId, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P203"), DefaultValue(true), ProtoMember(0xcb)]
        internal bool? CQ
        {
            get
            {
                return this.internalIsBailment;
            }
            set
            {
                this.internalIsBailment = value;
            }
        }

        public bool? f()
        {
            return this.CQ;
        }

        /// <summary>
        /// Among the a overloads only this one accepts a(null); it stores null and sends null as
        /// the event value.
        /// </summary>
        public void a(bool? value)
        {
            this.CQ = value;
            if (((EntityItemBase)this).Manager != null)
            {
                ((EntityItemBase)this).Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.ChargeIsBailment, value);
            }
        }
    }
}
