using Life.Model.Data;
using System;
using System.Collections.Generic;

namespace Life.Model
{
	/// <summary>
	/// A group of resource entries.
	/// </summary>
	public class ResourceItemGroup : ItemGroupCollection<ResourceItem>
	{
		/// <summary>
		/// Separate from SyncRoot: it guards amount changes, while SyncRoot guards the group's
		/// membership.
		/// </summary>
		private readonly object stockSyncRoot;

		/// <inheritdoc/>
		internal ResourceItemGroup(ItemManager manager) :
			base(manager, 3u)
		{
			this.stockSyncRoot = new object();
		}

		/// <inheritdoc/>
		protected internal override ResourceItem GetUniqueRemovableItemRef(ResourceItem item)
		{
			lock (SyncRoot)
			{
				var addedItem = base.GetUniqueRemovableItemRef(item);

				// A different identifier means the base returned an existing item, so the
				// incoming amount is moved onto it, capped like any other addition.
				if (item.Id != addedItem.Id)
				{
					// The storage resource was merged into another one.
					AddAmountToResource(addedItem, item.Amount);
				}
				return addedItem;
			}
		}

		/// <summary>
		/// The points flag is not read; both overloads return the plain Amount, or 0 when no item
		/// exists for the definition.
		/// </summary>
		internal long GetItemAmount(ResourceDefinition definition, bool points)
		{
			long amount = 0;

			var resourceItem = C(definition);
			if (null != resourceItem)
			{
				amount = resourceItem.Amount;
			}
			return amount;
		}

		/// <summary>
		/// Gets the accumulated amount of a certain resource type.
		/// </summary>
		/// <param name="definition">The resource definition.</param>
		/// <returns>The amount.</returns>
		public long GetItemAmount(ResourceDefinition definition)
		{
			return GetItemAmount(definition, false);
		}

		/// <summary>
		/// Gets the accumulated amount of a certain resource type.
		/// </summary>
		/// <param name="id">The definition identifier.</param>
		/// <returns>The amount.</returns>
		public long GetItemAmount(uint id)
		{
			var definition = this.Manager.Definitions.Resources.GetDefinition(id);
			return GetItemAmount(definition, false);
		}

		/// <summary>
		/// Creates a resource item.
		/// </summary>
		/// <param name="definition">The resource definition.</param>
		/// <param name="amount">The amount.</param>
		/// <returns>The resource item.</returns>
		public ResourceItem CreateItem(ResourceDefinition definition, long amount)
		{
			// Zero is allowed and creates an empty item; negative amounts throw before anything is
			// created.
			if (0 > amount)
			{
				throw new ArgumentException(FrameworkTexts.CreateItemNegativeAmount);
			}

			var item = GetUniqueRemovableItemRef(Manager.B<ResourceItem>(definition));
			AddAmountToResource(item, amount);
			UpdateAssociation(definition);
			return item;
		}

		private void AddAmountToResource(ResourceItem item, long amount)
		{
			ResourceDefinition definition = item.GetDefinition();
			long points = amount;
			lock (this.stockSyncRoot)
			{
				// Clamps to the cap. For example, with a cap of 100, Amount 90 and amount 25, only 10
				// is added.
				if (item.Amount + amount > definition.GetMaximumStockLimit())
				{
					points = (definition.GetMaximumStockLimit() - item.Amount);
				}
				item.Amount += points;
				if (item.Amount > item.PeakAmount)
				{
					item.PeakAmount = item.Amount;
				}

				// The increased total records what was actually added after capping, not what was
				// requested.
				item.SetStockTotalIncreasedAmount(item.StockTotalIncreasedAmount + points); // Accounting summary
			}
		}

		/// <summary>
		/// Removes resources.
		/// </summary>
		/// <param name="definition">The definition.</param>
		/// <param name="amount">The amount.</param>
		public void RemoveItem(ResourceDefinition definition, long amount)
		{
			if (0 > amount)
			{
				throw new ArgumentException(FrameworkTexts.RemoveItemNegativeAmount);
			}

			var items = base.A(definition, false);
			ResourceItem defaultScapegoat = null;

			lock (this.stockSyncRoot)
			{
				foreach (ResourceItem currentResourceItem in items)
				{
					if (null == defaultScapegoat)
					{
						defaultScapegoat = currentResourceItem;
					}
					// Each item is drained in enumeration order, and none is taken below zero by
					// this loop.
					long removingAmount = Math.Min(amount, currentResourceItem.Amount);
					amount -= removingAmount;
					currentResourceItem.Amount -= removingAmount;

					currentResourceItem.SetStockTotalDecreasedAmount(currentResourceItem.StockTotalDecreasedAmount + removingAmount); // Accounting summary
				}

				// Remove the remaining amount from one of the items
				if (0 < amount && null != defaultScapegoat)
				{
					long remainingAmount = amount;

					// Whatever the items could not cover is taken from the first item. The result
					// is kept at or above the minimum stock limit. For example, with Amount 0, remaining 5
					// and a limit of -3, only 3 is taken, giving -3.
					if (defaultScapegoat.Amount - amount < definition.GetMinimumStockLimit())
					{
						remainingAmount = (defaultScapegoat.Amount - definition.GetMinimumStockLimit()) * -1;
					}

					defaultScapegoat.Amount -= remainingAmount;
				}
			}

			// Runs outside the stock lock, because SetAssociationToResource takes that lock
			// itself.
			this.UpdateAssociation(definition);
		}

		/// <summary>
		/// Removes the specified resource.
		/// </summary>
		/// <param name="resourceItem">The resource item.</param>
		/// <param name="amount">The amount.</param>
		public void RemoveItem(ResourceItem resourceItem, long amount)
		{
			// No sign or floor check here: a negative amount increases the stock and the amount
			// can go below zero.
			lock (this.stockSyncRoot)
			{
				// Decrease the 'usable' amount
				resourceItem.Amount -= amount;
			}
			UpdateAssociation(resourceItem.GetDefinition());
		}

		/// <summary>
		/// Refreshes every definition whose numerator or denominator is the changed definition. If no item
		/// exists for such a definition, one is created so that the percentage is stored.
		/// </summary>
		private void UpdateAssociation(ResourceDefinition updatedDefinition)
		{
			// If there were resources added or removed then outer caps can have been reached.
			// The outer caps which are handled by a definition are defined in the numerator or denominator definitions.
			// Thus we have to update the resource entries which belong to definitions where the updated
			// storage resource definition is associated. This is what the following functions are for.
			var definitions = Common.Linq.Enumerable.Where(this.Manager.Definitions.Resources.Entries,
				d => (updatedDefinition.Equals(d.NumeratorResource) || updatedDefinition.Equals(d.DenominatorResource)));
			foreach (var definition in definitions)
			{
				var resourceItems = A(definition, false);
				if ((null != resourceItems) && (0 < resourceItems.Count))
				{
					foreach (var resourceItem in resourceItems)
					{
						SetAssociationToResource(resourceItem);
					}
				}
				else
				{
					var resourceItem = Manager.B<ResourceItem>(definition);
					SetAssociationToResource(resourceItem);
				}
			}
		}

		private void SetAssociationToResource(ResourceItem resourceItem)
		{
			// The snapshot is taken before the lock; the sums read the amounts under the lock.
			var items = this.GetIndexedValidItems();
			lock (this.stockSyncRoot)
			{
				var rewardItems = Common.Linq.Enumerable.Where(items, ri => resourceItem.GetDefinition().DenominatorResource.Equals(ri.GetDefinition()));
				var rewardSum = Common.Linq.Enumerable.Sum(rewardItems, ri => ri.Amount);

				// Defaults to 100 (full) when no reward stock exists, which also avoids dividing
				// by zero.
				long pv = 100; // In this case the percentage value has a factor of 100

				if (0 < rewardSum)
				{
					var tickItems = Common.Linq.Enumerable.Where(items, ri => resourceItem.GetDefinition().NumeratorResource.Equals(ri.GetDefinition()));
					var tickSum = Common.Linq.Enumerable.Sum(tickItems, ri => ri.Amount);
					// Fill percentage capped at 100. For example, numerator 30 against denominator 120
					// gives 25; 150 against 100 gives 100.
					pv = Math.Min(100, (long)(((double)tickSum / (double)rewardSum) * 100.0));
				}

				resourceItem.Amount = pv;
				if (pv > resourceItem.PeakAmount)
				{
					resourceItem.PeakAmount = pv;
				}
			}
		}

		#region ItemGroupCollection & ItemCollection implementation
		/// <inheritdoc/>
		public override ItemManager.PersistenceType PersistenceType
		{
			get { return ItemManager.PersistenceType.UniqueRemovable; }
		}

		/// <inheritdoc/>
		public override Type ItemType
		{
			get { return typeof(ResourceItem); }
		}

		/// <inheritdoc/>
		public override Type GroupType
		{
			get { return typeof(List<ResourceItem>); }
		}
		#endregion
	}
}
