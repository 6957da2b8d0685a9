/*
 * Wraps one player's item manager and transaction manager and turns item-manager events into
 * player state and observer notifications. Once OnRegister passes its three handlers to the item
 * manager, value updates and entry changes are recorded by item type until D() sends them as two
 * batched notifications. Updates to the level resource's stock are announced at once as a
 * level-up. Items with a positive expiry time are kept in a candidate set that A(out List) checks
 * against the manager's tick. Archiving or removing through this proxy acts only on items of its
 * own manager and drops them from that set.
 */
using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Mvc;
using Common.Utility;
using Life.Model;
using Life.Model.Data;

namespace Life.Model
{
	public sealed class PlayerProxy : CustomProxy<PlayerProxy>, IUserProxy
	{
		public static readonly string ID = CustomProxy<PlayerProxy>.NameOf(typeof(PlayerProxy));
		/// <summary>
		/// Held only between B() and c(); no other member takes it.
		/// </summary>
		private readonly object proxyLock = new object();
		/// <summary>
		/// Guards both type sets, which CollectAffectedType fills and D() swaps out.
		/// </summary>
		private readonly object notificationLock = new object();
		/// <summary>
		/// Holds items with a positive ExpiredTime that are not ResourceItem; the set is also used
		/// as its own lock object.
		/// </summary>
		private readonly EnhancedHashSet<RootItem> expirationCandidates = new EnhancedHashSet<RootItem>();
		/// <summary>
		/// The resource whose stock amount counts as the player's level, read by d() and matched in
		/// CheckLevelUp.
		/// </summary>
		private uint levelResourceId;
		private ItemManager itemManager;
		private TransactionManager transactionManager;
		private EnhancedHashSet<Type> changeValueNotificationTypeList = new EnhancedHashSet<Type>();
		private EnhancedHashSet<Type> managerEntryNotificationTypeList = new EnhancedHashSet<Type>();

		public PlayerProxy(ItemManager itemManager, TransactionManager transactionManager, uint levelResourceId)
		{
			this.SetItemManager(itemManager);
			this.SetTransactionManager(transactionManager);
			this.SetLevelResourceId(levelResourceId);
		}

		private uint GetLevelResourceId()
		{
			return this.levelResourceId;
		}

		private void SetLevelResourceId(uint resourceId)
		{
			this.levelResourceId = resourceId;
		}

		public ItemManager ItemManager { get { return this.A(); } }

		public TransactionManager TransactionManager { get { return this.a(); } }

		public ItemManager A()
		{
			return this.itemManager;
		}

		private void SetItemManager(ItemManager manager)
		{
			this.itemManager = manager;
		}

		public TransactionManager a()
		{
			return this.transactionManager;
		}

		private void SetTransactionManager(TransactionManager manager)
		{
			this.transactionManager = manager;
		}

		public void e()
		{
			// Adds matching items from the manager's b() to the candidate set without clearing it
			// first.
			this.CollectExpirationCandidates();
		}

		public long d()
		{
			// The level is the stock amount of the level resource, the same value CheckLevelUp
			// reports when it changes.
			return this.A().C().GetItemAmount(this.GetLevelResourceId());
		}

		public override void OnRegister()
		{
			// The same three handlers are passed to b in OnRemove, and each one reads or writes
			// state owned by this proxy.
			this.A().B(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.CollectAffectedType));
			this.A().B(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.TrackExpirationCandidate));
			this.A().B(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.CheckLevelUp));
		}

		public override void OnRemove()
		{
			// Each new delegate has the same target and method as in OnRegister, and such
			// delegates compare equal, so b receives values equal to those given to B.
			this.A().b(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.CollectAffectedType));
			this.A().b(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.TrackExpirationCandidate));
			this.A().b(new Action<ItemManager.Event, ItemManager.NotifyEventArgs>(this.CheckLevelUp));
		}

		public void A(IList<RewardDefinition.RewardStruct> rewarded, RootItem parentItem)
		{
			base.A().NotifyObservers(new UserRewardedNotification
			{
				Rewarded = rewarded,
				ParentItem = parentItem
			});
		}

		public void A(long level)
		{
			base.A().NotifyObservers(new UserLeveledUpNotification
			{
				Level = level
			});
		}

		public T A<T>(EntityDefinitionBase definition) where T : RootItem
		{
			return this.A().a<T>(definition);
		}

		public T F<T>() where T : RootItem
		{
			// The factory result is cast to T, so a factory returning another type throws
			// InvalidCastException. Because the argument is a T, A<T>(T) is chosen, which ties the
			// new item to this manager.
			return this.A<T>((T)Life.Model.Data.ItemFactory.A(typeof(T)));
		}

		public T A<T>(T item) where T : RootItem
		{
			item.A(this.A());
			return item;
		}

		// Counts the item under its transaction's history entry, so HandleTransactions skips that id later.
		public void StoreTransaction(RootItem item, long transactionId)
		{
			// Takes the first history entry with this id from the manager's i(). If there is none,
			// a new entry stamped with the current UTC ticks is tied to the manager through
			// A<T>(T) and used instead.
			TransactionHistoryItem history = Common.Linq.Enumerable.FirstOrDefault(this.A().i(), h => h.TransactionId == transactionId)
				?? this.A(new TransactionHistoryItem { TransactionId = transactionId, TransactionBooked = DateTime.UtcNow.Ticks });
			// Each call adds one, so storing two items under id 7 raises that entry's count by
			// two.
			history.TransactionItemCount++;
		}

		public void A(EntityItemBase item, string value)
		{
			// Items belonging to another manager are ignored without error.
			if (item.Manager == this.A())
			{
				this.A().A(item, value);
			}
		}

		public void A(RootItem item, int delaySeconds = 0)
		{
			if (((EntityItemBase)item).Manager == this.A())
			{
				// Starts from the manager's tick, and a positive delay moves it forward: for
				// example, 30 seconds adds 300,000,000 ticks of 100 ns each. A zero or negative
				// delay archives at the current tick.
				long archiveTick = this.A().a();
				if (0 < delaySeconds)
				{
					archiveTick = new DateTime(archiveTick).AddSeconds((double)delaySeconds).Ticks;
				}
				item.ArchivedTime = archiveTick;
				this.A().A(new RootItem[]
				{
					item
				});
				// Once archived, the item can no longer be reported as expired by A(out List).
				object lockObject = this.expirationCandidates;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					this.expirationCandidates.Remove(item);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public void A(RootItem item)
		{
			if (((EntityItemBase)item).Manager == this.A())
			{
				this.A().A(item);
				object lockObject = this.expirationCandidates;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					this.expirationCandidates.Remove(item);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public void a(RootItem item)
		{
			// Only an unarchived item whose a() returns Archivable is archived; already archived
			// items and other persistence types take the A(RootItem) path. The literal 0 is an
			// int, so it binds to the delaySeconds overload and not to the long tick one.
			if (item.ArchivedTime == 0 && ItemManager.PersistenceType.Archivable == item.a())
			{
				this.A(item, 0);
			}
			else
			{
				this.A(item);
			}
		}

		public bool B()
		{
			// Returns true on every call. Each call must be matched by c() on the same thread,
			// because Monitor.Exit throws SynchronizationLockException when the thread does not
			// hold the lock, and nested B() calls need as many c() calls.
			System.Threading.Monitor.Enter(this.proxyLock);
			return true;
		}

		public bool c()
		{
			System.Threading.Monitor.Exit(this.proxyLock);
			return true;
		}

		public void D()
		{
			// Each group collection of the manager first gets c(); only then do the batched type
			// notifications go out.
			foreach (IItemGroupCollection group in ((ManagerBase<IItemGroupCollection>)this.A()).A())
			{
				group.c();
			}
			object lockObject = this.notificationLock;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				if (0 < this.changeValueNotificationTypeList.Count)
				{
					base.A().NotifyObservers(new UserUpdateItemValueNotification
					{
						AffectedItemTypes = new ReadOnlyEnhancedHashSet<Type>(this.changeValueNotificationTypeList)
					});
					// The set is replaced with a fresh one rather than cleared, so types added
					// afterwards go into the new set; an empty set sends no notification.
					this.changeValueNotificationTypeList = new EnhancedHashSet<Type>();
				}
				if (0 < this.managerEntryNotificationTypeList.Count)
				{
					base.A().NotifyObservers(new UserUpdateManagerEntryNotification
					{
						AffectedItemTypes = new ReadOnlyEnhancedHashSet<Type>(this.managerEntryNotificationTypeList)
					});
					this.managerEntryNotificationTypeList = new EnhancedHashSet<Type>();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		private void CheckLevelUp(ItemManager.Event eventType, ItemManager.NotifyEventArgs args)
		{
			// All four conditions must hold: an UpdatedValue event, a source item whose aO equals
			// the level resource id, the ResourceStockAmount property, and an event type equal to
			// the source item's runtime type.
			if (ItemManager.Event.UpdatedValue == eventType && ((EntityItemBase)args.SourceItem).aO == this.GetLevelResourceId() && Property.ResourceStockAmount == args.Property && args.Type == args.SourceItem.GetType())
			{
				long level = (long)args.Value;
				this.A(level);
			}
		}

		private void CollectAffectedType(ItemManager.Event eventType, ItemManager.NotifyEventArgs args)
		{
			EnhancedHashSet<Type> enhancedHashSet;
			// UpdatedValue goes to the value set; AddEntry, RemovedEntry and ArchivedEntry all go
			// to the entry set.
			if (ItemManager.Event.UpdatedValue == eventType)
			{
				enhancedHashSet = this.changeValueNotificationTypeList;
			}
			else
			{
				enhancedHashSet = this.managerEntryNotificationTypeList;
			}
			EnhancedHashSet<Type> typeList = enhancedHashSet;
			object lockObject = this.notificationLock;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				typeList.Add(args.Type);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		public void a(long tick)
		{
			// Interlocked.Exchange writes the 64-bit field atomically, so a reader on another
			// thread never sees a half-written value.
			System.Threading.Interlocked.Exchange(ref this.A().InternalCurrentTick, tick);
		}

		public void A(RootItem item, long tick = 0L)
		{
			// Null items and ResourceItem instances are skipped, matching the candidate filters
			// elsewhere.
			if (null == item || item is ResourceItem)
			{
				return;
			}
			// A zero or negative tick means now, taken from the manager's a(). To reach this
			// overload the tick must be a long, as in A(item, 5L), because A(item, 5) binds to the
			// archiving overload. Only ExpiredTime is set here; the candidate set is not touched.
			if (0L >= tick)
			{
				tick = this.A().a();
			}
			item.ExpiredTime = tick;
		}

		public bool A(out List<RootItem> expiredItems)
		{
			// The list is always a new instance, and it is empty whenever false is returned.
			expiredItems = new List<RootItem>();
			object lockObject = this.expirationCandidates;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				if (0 < this.expirationCandidates.Count)
				{
					// Expired items stay in the candidate set, so they are returned on every call
					// until they are removed or archived.
					expiredItems.AddRange(Common.Linq.Enumerable.Where<RootItem>(this.expirationCandidates, new Func<RootItem, bool>(this.IsExpired)));
					return 0 < expiredItems.Count;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			return false;
		}

		private void CollectExpirationCandidates()
		{
			object lockObject = this.expirationCandidates;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				foreach (RootItem item in Common.Linq.Enumerable.Where<RootItem>(this.A().b(), delegate(RootItem candidate)
				{
					if (0L < candidate.ExpiredTime)
					{
						return !(candidate is ResourceItem);
					}
					return false;
				}))
				{
					this.expirationCandidates.Add(item);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		private void TrackExpirationCandidate(ItemManager.Event eventType, ItemManager.NotifyEventArgs args)
		{
			RootItem sourceItem = args.SourceItem;
			// RemovedEntry and ArchivedEntry drop the item, UpdatedValue adds it when its expiry
			// is positive, and AddEntry changes nothing. An update that sets ExpiredTime back to 0
			// does not remove the item.
			if (ItemManager.Event.RemovedEntry != eventType && ItemManager.Event.ArchivedEntry != eventType)
			{
				if (ItemManager.Event.UpdatedValue == eventType)
				{
					if (null != sourceItem && 0L < sourceItem.ExpiredTime && !(sourceItem is ResourceItem))
					{
						object lockObject = this.expirationCandidates;
						System.Threading.Monitor.Enter(lockObject);
						try
						{
							this.expirationCandidates.Add(sourceItem);
						}
						finally
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
				}
			}
			else
			{
				object lockObject = this.expirationCandidates;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					this.expirationCandidates.Remove(sourceItem);
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		private bool IsExpired(RootItem item)
		{
			// The comparison is inclusive: with ExpiredTime 1000 and a manager tick of 1000, the
			// item counts as expired.
			return item.ExpiredTime <= this.A().a();
		}
	}
}
