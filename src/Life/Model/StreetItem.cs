/*
 * Defines an archivable street item that extends TileObjectItem and hides its Definition and
 * StreetItemGroup with StreetDefinition-typed versions. A(owner) passes a nonzero aO to
 * owner.Definitions.Streets.A and stops if the result is null. Otherwise it calls base.a, passes
 * the definition to base.A, and then calls StreetItemGroup.a, owner.G().a and owner.b().a, in that
 * order.
 */
using System;
using Life.Model.Data;

namespace Life.Model
{
	[ProtoBuf.ProtoContract]
	public sealed class StreetItem : TileObjectItem
	{
		private StreetDefinition castedDefinition;

		internal StreetItem()
		{
		}

		public new StreetDefinition Definition
		{
			get
			{
				if (null == this.castedDefinition)
				{
					this.castedDefinition = (StreetDefinition)base.definition;
				}
				return this.castedDefinition;
			}
		}

		public new StreetItemGroup StreetItemGroup
		{
			get
			{
				// Manager is read through an EntityItemBase cast. A null Manager gives a null
				// group.
				return (((Data.EntityItemBase)this).Manager == null) ? null : ((Data.EntityItemBase)this).Manager.F();
			}
		}

		internal override Type[] A() => InternalTypes;
		internal Type[] InternalTypes
		{
			get
			{
				return StreetItem.types;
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
				StreetDefinition streetDefinition = null;
				if (0u < base.aO)
				{
					streetDefinition = owner.Definitions.Streets.A(base.aO);
					if (null == streetDefinition)
					{
						return;
					}
				}
				base.a(owner);
				if (0u < base.aO && owner != null)
				{
					base.A(streetDefinition);
				}
				this.StreetItemGroup.a(this);
				owner.G().a(this);
				owner.b().a(this);
			}
		}

		/// <summary>
		/// The list includes TileObjectItem as well as RootItem, and A() hands out this one shared
		/// array for every StreetItem.
		/// </summary>
		private static Type[] types = new Type[]
		{
			typeof(TileObjectItem),
			typeof(RootItem),
			typeof(StreetItem)
		};
	}
}
