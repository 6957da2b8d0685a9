using System;
using Life.Model.Data;

namespace Life.Model
{
	/// <summary>
	/// Kept only in memory: its persistence type is NotPersistent, so no ProtoMember fields are
	/// declared here.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public sealed class ProbabilityItem : RootItem
	{
		private ProbabilityDefinition castedDefinition;

		internal ProbabilityItem()
		{
		}

		public ProbabilityDefinition Definition
		{
			get
			{
				// The cast runs on first read and is cached, so a definition set later through the
				// base is not picked up here.
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (ProbabilityDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public ProbabilityItemGroup ProbabilityItemGroup
		{
			get
			{
				return (base.Owner == null) ? null : base.Owner.ProbabilityItems;
			}
		}

		internal override Type[] InternalTypes
		{
			get
			{
				return ProbabilityItem.types;
			}
		}

		internal override ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.NotPersistent;
			}
		}

		/// <summary>
		/// A nonzero DefinitionId that is not found in the owner's definitions aborts registration
		/// silently, leaving the item in no group.
		/// </summary>
		internal override void InternalRegister(ItemManager owner)
		{
			if (owner != null)
			{
				ProbabilityDefinition probabilityDefinition = null;
				if (0u < base.DefinitionId)
				{
					probabilityDefinition = owner.Definitions.ProbabilityDefinitions.Find(base.DefinitionId);
					if (null == probabilityDefinition)
					{
						return;
					}
				}
				base.InternalRegister(owner);
				if (0u < base.DefinitionId && owner != null)
				{
					base.InternalSetDefinition(probabilityDefinition);
				}
				// Insertion into the type group comes before the root list, after the base
				// registration has set Owner.
				this.ProbabilityItemGroup.InternalInsert(this);
				owner.RootItems.InternalInsert(this);
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(ProbabilityItem)
		};
	}
}
