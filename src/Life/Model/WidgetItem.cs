/*
 * Defines an archivable widget item bound to a WidgetDefinition that stores one item id,
 * WidgetOwnerItemId. A(owner) passes a nonzero aO to owner.Definitions.Widgets.A and stops if the
 * result is null. Otherwise it calls base.a, passes the definition to base.A, and then calls
 * WidgetItemGroup.a and owner.b().a. Changes made through the public setter are reported to the
 * Manager.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class WidgetItem : RootItem
	{
		private WidgetDefinition castedDefinition;

		/// <summary>
		/// The id is kept as a plain uint. Its default of 0 equals DefaultValue(0u), so
		/// protobuf-net leaves it out of the serialized data.
		/// </summary>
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
					// The cast is cached after the first non-null read, and base.definition is not
					// consulted again.
					this.castedDefinition = (WidgetDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public WidgetItemGroup WidgetItemGroup
		{
			get
			{
				return (base.Manager == null) ? null : base.Manager.n();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return WidgetItem.types;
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
				WidgetDefinition widgetDefinition = null;
				if (0u < base.aO)
				{
					widgetDefinition = owner.Definitions.Widgets.A(base.aO);
					if (null == widgetDefinition)
					{
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(widgetDefinition);
				}
				this.WidgetItemGroup.a(this);
				owner.b().a(this);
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
		/// PlacedAt is a read-only alias of WidgetOwnerItemId; the id can be changed only through
		/// WidgetOwnerItemId.
		/// </summary>
		public uint PlacedAt { get { return this.WidgetOwnerItemId; } }

		public uint WidgetOwnerItemId
		{
			get
			{
				return this.InternalWidgetOwnerItemId;
			}
			set
			{
				this.InternalWidgetOwnerItemId = value;
				// The change is reported only when a Manager is attached; a detached widget
				// changes silently.
				if (base.Manager != null)
				{
					base.Manager.A(ItemManager.Event.UpdatedValue, this.InternalTypes, this, Property.WidgetWidgetOwnerItemId, value);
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
