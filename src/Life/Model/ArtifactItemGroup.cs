/*
 * Describes the group of ArtifactItem entries that an ItemManager owns: ArtifactItem is its item
 * type, List<ArtifactItem> its group shape, and Archivable its persistence type.
 */
using System;
using System.Collections.Generic;
using Life.Model.Data;

namespace Life.Model
{
	public class ArtifactItemGroup : ItemGroupCollection<ArtifactItem>
	{
		/// <summary>
		/// The constructor is internal, so only code in the same assembly can create the group.
		/// </summary>
		internal ArtifactItemGroup(ItemManager owner) : base(owner, 50u)
		{
		}

		public override ItemManager.PersistenceType PersistenceType
		{
			get
			{
				return ItemManager.PersistenceType.Archivable;
			}
		}

		public override Type ItemType
		{
			get
			{
				return typeof(ArtifactItem);
			}
		}

		public override Type GroupType
		{
			get
			{
				return typeof(List<ArtifactItem>);
			}
		}
	}
}
