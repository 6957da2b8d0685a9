/*
 * Describes the group of CampaignFloatingItem entries that an ItemManager owns:
 * CampaignFloatingItem is its item type, List<CampaignFloatingItem> its group shape, and
 * NotPersistent its persistence type.
 */
using System;
using System.Collections.Generic;
using Life.Model.Data;

namespace Life.Model
{
	public class CampaignFloatingItemGroup : ItemGroupCollection<CampaignFloatingItem>
	{
		/// <summary>
		/// The constructor is internal, so only code in the same assembly can create the group.
		/// </summary>
		internal CampaignFloatingItemGroup(ItemManager owner) : base(owner, 55u)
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
				return typeof(CampaignFloatingItem);
			}
		}

		public override Type GroupType
		{
			get
			{
				return typeof(List<CampaignFloatingItem>);
			}
		}
	}
}
