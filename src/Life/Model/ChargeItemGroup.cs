using Life.Model.Data;
using System;
using System.Collections.Generic;

namespace Life.Model
{
	/// <summary>
	/// A group of charge entries.
	/// </summary>
	public class ChargeItemGroup : ItemGroupCollection<ChargeItem>
	{
		/// <inheritdoc/>
		internal ChargeItemGroup(ItemManager manager) :
			base(manager, 9u)
		{
		}

		/// <summary>
		/// Determines all charge entries which belong to the specified <see cref="RootItem"/>
		/// and have the bailment flag set.
		/// </summary>
		/// <param name="rootItem">The root item.</param>
		/// <returns>A collection of charge entries.</returns>
		public IEnumerable<ChargeItem> GetOneTimeChargeItems(RootItem rootItem)
		{
			// Only entries whose parent identifier equals the root item's identifier are returned;
			// the result is lazy, so it reflects the manager's charge items at the time of
			// enumeration, not at the time of the call.
			return Common.Linq.Enumerable.Where<ChargeItem>(this, f => (f.e() == rootItem.Id) && (false != f.f()));
		}

		/// <summary>
		/// Determines all charge entries which belong to the specified <see cref="RootItem"/>
		/// and do not have the bailment flag set.
		/// </summary>
		/// <param name="rootItem">The root item.</param>
		/// <returns>A collection of charge entries.</returns>
		public IEnumerable<ChargeItem> GetRepeatableChargeItems(RootItem rootItem)
		{
			// Complement of the bailment filter: for a given root item, every charge entry lands
			// in exactly one of the two results.
			return Common.Linq.Enumerable.Where<ChargeItem>(this, f => (f.e() == rootItem.Id) && (false == f.f()));
		}

		#region ItemGroupCollection & ItemCollection implementation
		/// <inheritdoc/>
		public override ItemManager.PersistenceType PersistenceType
		{
			// Charge entries are archivable, unlike resource entries, which are unique and
			// removable.
			get { return ItemManager.PersistenceType.Archivable; }
		}

		/// <inheritdoc/>
		public override Type ItemType
		{
			get { return typeof(ChargeItem); }
		}

		/// <inheritdoc/>
		public override Type GroupType
		{
			get { return typeof(List<ChargeItem>); }
		}
		#endregion
	}
}
