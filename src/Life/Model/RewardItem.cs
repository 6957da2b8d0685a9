/*
 * Defines an archivable item bound to a RewardDefinition that holds an amount, two item ids, a
 * type and a definition id. Each value has two properties. The internal one carries protobuf-net
 * and Common.Serialization attributes with matching numbers (91 and P91) and gives serializers
 * silent access. The public one writes the same field and, when a Manager is set, reports the
 * change through Manager.A with the shared types array and a Property key. A(owner) follows the
 * same definition lookup and attach order as ProbabilityItem, using owner.Definitions.Rewards.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class RewardItem : RootItem
	{
		private RewardDefinition castedDefinition;

		private long internalGainedAmount;

		private uint internalRewardSourceItemId;

		private uint internalGainedItemId;

		/// <summary>
		/// The field starts at 1 to match DefaultValue(1). protobuf-net leaves out a value equal to
		/// its default, so a stored 1 is absent from the data and must already be in the field when
		/// the item is read back.
		/// </summary>
		private int internalRewardType = 1;

		private uint internalGainUpfrontDefinitionId;

		internal RewardItem()
		{
		}

		public RewardDefinition Definition
		{
			get
			{
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (RewardDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public RewardItemGroup RewardItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.d();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return RewardItem.types;
			}
		}

		internal override ItemManager.PersistenceType a() => InternalPersistenceType;
		internal ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.Archivable;
			}
		}

		internal override void A(ItemManager owner)
		{
			if (owner != null)
			{
				RewardDefinition rewardDefinition = null;
				if (0u < base.aO)
				{
					rewardDefinition = owner.Definitions.Rewards.A(base.aO);
					if (null == rewardDefinition)
					{
						// A nonzero id with no matching definition leaves the item unattached:
						// base.a, the group call and owner.b() all stay uncalled.
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(rewardDefinition);
				}
				this.RewardItemGroup.a(this);
				owner.b().a(this);
			}
		}

		/// <summary>
		/// A GainedAmount of 0 equals the default, so tag 91 is left out of the serialized data.
		/// </summary>
		[System.ComponentModel.DefaultValue(0L), ProtoBuf.ProtoMember(91), Common.Serialization.Property(PropertyName = "P91")]
		internal long InternalGainedAmount
		{
			get
			{
				return this.internalGainedAmount;
			}
			set
			{
				this.internalGainedAmount = value;
			}
		}

		[System.ComponentModel.DefaultValue(0u), ProtoBuf.ProtoMember(92), Common.Serialization.Property(PropertyName = "P92")]
		internal uint InternalRewardSourceItemId
		{
			get
			{
				return this.internalRewardSourceItemId;
			}
			set
			{
				this.internalRewardSourceItemId = value;
			}
		}

		[System.ComponentModel.DefaultValue(0u), ProtoBuf.ProtoMember(94), Common.Serialization.Property(PropertyName = "P94")]
		internal uint InternalGainedItemId
		{
			get
			{
				return this.internalGainedItemId;
			}
			set
			{
				this.internalGainedItemId = value;
			}
		}

		[System.ComponentModel.DefaultValue(1), ProtoBuf.ProtoMember(223), Common.Serialization.Property(PropertyName = "P223")]
		internal int InternalRewardType
		{
			get
			{
				return this.internalRewardType;
			}
			set
			{
				this.internalRewardType = value;
			}
		}

		[ProtoBuf.ProtoMember(224), System.ComponentModel.DefaultValue(0u), Common.Serialization.Property(PropertyName = "P224")]
		internal uint InternalGainUpfrontDefinitionId
		{
			get
			{
				return this.internalGainUpfrontDefinitionId;
			}
			set
			{
				this.internalGainUpfrontDefinitionId = value;
			}
		}

		/// <summary>
		/// B, c and d are method forms of Definition, GainedAmount and RewardSourceItemId. ParentId
		/// returns the same value as d but reads the internal property directly.
		/// </summary>
		public RewardDefinition B() { return this.Definition; }

		public long c() { return this.GainedAmount; }

		public uint d() { return this.RewardSourceItemId; }

		public uint ParentId() { return this.InternalRewardSourceItemId; }

		public long GainedAmount
		{
			get
			{
				return this.InternalGainedAmount;
			}
			// The event fires on every assignment, even when the value is unchanged. Writing
			// InternalGainedAmount instead skips the event.
			set
			{
				this.InternalGainedAmount = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.RewardGainedAmount, value);
				}
			}
		}

		public uint RewardSourceItemId
		{
			get
			{
				return this.InternalRewardSourceItemId;
			}
			set
			{
				this.InternalRewardSourceItemId = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.RewardRewardSourceItemId, value);
				}
			}
		}

		public uint GainedItemId
		{
			get
			{
				return this.InternalGainedItemId;
			}
			set
			{
				this.InternalGainedItemId = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.RewardGainedItemId, value);
				}
			}
		}

		public int RewardType
		{
			get
			{
				return this.InternalRewardType;
			}
			set
			{
				this.InternalRewardType = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.RewardRewardType, value);
				}
			}
		}

		public uint GainUpfrontDefinitionId
		{
			get
			{
				return this.InternalGainUpfrontDefinitionId;
			}
			set
			{
				this.InternalGainUpfrontDefinitionId = value;
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.RewardGainUpfrontDefinitionId, value);
				}
			}
		}

		/// <summary>
		/// A single array is shared by every RewardItem and returned by A(), InternalTypes and each
		/// change event, so editing it through any caller alters all of them.
		/// </summary>
		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(RewardItem)
		};
	}
}
