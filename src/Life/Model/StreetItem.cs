using System;
using Life.Model.Data;

namespace Life.Model
{
	/// <summary>
	/// A street is also a tile object, so it is registered in three lists: streets, tile objects
	/// and root items.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public sealed class StreetItem : TileObjectItem
	{
		private StreetDefinition castedDefinition;

		internal StreetItem()
		{
		}

		/// <summary>
		/// Hides the base Definition with the street-typed cast, which is cached after the first
		/// read.
		/// </summary>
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
				return (base.Owner == null) ? null : base.Owner.StreetItems;
			}
		}

		internal override Type[] InternalTypes
		{
			get
			{
				return StreetItem.types;
			}
		}

		internal override ItemManager.PersistenceType InternalPersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.Archivable;
			}
		}

		internal override void InternalRegister(ItemManager owner)
		{
			if (owner != null)
			{
				StreetDefinition streetDefinition = null;
				if (0u < base.DefinitionId)
				{
					streetDefinition = owner.Definitions.StreetDefinitions.Find(base.DefinitionId);
					if (null == streetDefinition)
					{
						return;
					}
				}
				base.InternalRegister(owner);
				if (0u < base.DefinitionId && owner != null)
				{
					base.InternalSetDefinition(streetDefinition);
				}
				// The group order runs from most to least specific, matching the types array only
				// in that all three appear.
				this.StreetItemGroup.InternalInsert(this);
				owner.TileObjectItems.InternalInsert(this);
				owner.RootItems.InternalInsert(this);
			}
		}

		private static Type[] types = new Type[]
		{
			typeof(TileObjectItem),
			typeof(RootItem),
			typeof(StreetItem)
		};
	}
}
