using System;
using Life.Model.Data;

namespace Life.Model
{
	/// <summary>
	/// Archivable widget item whose only own field is the owner item id, serialized as tag 229.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public sealed class WidgetItem : RootItem
	{
		private WidgetDefinition castedDefinition;

		private uint internalWidgetOwnerItemId;

		internal WidgetItem()
		{
		}

		public WidgetDefinition Definition
		{
			get
			{
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (WidgetDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public WidgetItemGroup WidgetItemGroup
		{
			get
			{
				return (base.Owner == null) ? null : base.Owner.WidgetItems;
			}
		}

		internal override Type[] InternalTypes
		{
			get
			{
				return WidgetItem.types;
			}
		}

		internal override ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.Archivable;
			}
		}

		/// <summary>
		/// Definition lookup happens first; registration proceeds only if the id is zero or found.
		/// </summary>
		internal override void InternalRegister(ItemManager owner)
		{
			if (owner != null)
			{
				WidgetDefinition widgetDefinition = null;
				if (0u < base.DefinitionId)
				{
					widgetDefinition = owner.Definitions.WidgetDefinitions.Find(base.DefinitionId);
					if (null == widgetDefinition)
					{
						return;
					}
				}
				base.InternalRegister(owner);
				if (0u < base.DefinitionId && owner != null)
				{
					base.InternalSetDefinition(widgetDefinition);
				}
				this.WidgetItemGroup.InternalInsert(this);
				owner.RootItems.InternalInsert(this);
			}
		}

		[Common.Serialization.Property(PropertyName = "P229"), System.ComponentModel.DefaultValue(0u), ProtoBuf.ProtoMember(229)]
		internal uint InternalWidgetOwnerItemId
		{
			get
			{
				return this.internalWidgetOwnerItemId;
			}
			set
			{
				this.internalWidgetOwnerItemId = value;
			}
		}

		/// <summary>
		/// Stores a plain id, not a reference, and raises WidgetWidgetOwnerItemId after the store.
		/// </summary>
		public uint WidgetOwnerItemId
		{
			get
			{
				return this.InternalWidgetOwnerItemId;
			}
			set
			{
				this.InternalWidgetOwnerItemId = value;
				if (base.Owner != null)
				{
					base.Owner.InternalRaise(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.WidgetWidgetOwnerItemId, value);
				}
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(RootItem),
			typeof(WidgetItem)
		};
	}
}
