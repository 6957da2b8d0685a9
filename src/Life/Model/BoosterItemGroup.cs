/*
 * Describes the group of BoosterItem entries that an ItemManager owns: BoosterItem is its item
 * type, List<BoosterItem> its group shape, and NotPersistent its persistence type.
 */
using System;
using System.Collections.Generic;
using Life.Model.Data;

namespace Life.Model
{
	public class BoosterItemGroup : ItemGroupCollection<BoosterItem>
	{
		/// <summary>
		/// The constructor is internal, so only code in the same assembly can create the group.
		/// </summary>
		internal BoosterItemGroup(ItemManager owner) : base(owner, 11u)
		{
		}

		public override ItemManager.PersistenceType PersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.NotPersistent;
			}
		}

		public override Type ItemType
		{
			get
			{
				return typeof(BoosterItem);
			}
		}

		public override Type GroupType
		{
			get
			{
				return typeof(List<BoosterItem>);
			}
		}
	}
}
