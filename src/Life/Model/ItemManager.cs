/*
 * Holds a player's items for one definition manager in typed item groups, gives out item ids,
 * builds items from definitions, and tells subscribers when items are archived or removed. The
 * private constructor creates each group and registers it with the base manager before the public
 * constructor numbers the instance and links it to its definitions. The static A<T> makes items
 * and numbers them from a process-wide counter, a<T> attaches them, and B<T> reuses a root item
 * already held for the definition. Removal runs per-type callbacks before raising its event, and
 * counts go through the resource or root groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common;
using Common.Collection;

namespace Life.Model
{
    public sealed partial class ItemManager : Data.ManagerBase<Data.IItemGroupCollection>, IEquatable<ItemManager>
    {
        /// <summary>
        /// Payload of each event: the type the event is raised for, the item, and the changed
        /// property and value, which default to Property.None and null.
        /// </summary>
        public sealed class NotifyEventArgs
        {
            public readonly Type Type;
            public readonly RootItem SourceItem;
            public readonly Property Property;
            public readonly Object Value;

            public NotifyEventArgs(System.Type type, RootItem sourceItem, Property property, Object value)
            {
                Type = type;
                SourceItem = sourceItem;
                Property = property;
                Value = value;
            }
        }

        public readonly DefinitionManager Definitions;

        /// <summary>
        /// Null definitions throw before the instance is numbered or linked.
        /// </summary>
        public ItemManager(DefinitionManager definitions) : this()
        {
            if (definitions == null)
            {
                throw new ArgumentNullException(za.bhw.FD());
            }

            // Equals compares managers by instanceNumber alone, so this number stands for the
            // manager's identity rather than its contents.
            Interlocked.Increment(ref instanceCount);
            instanceNumber = instanceCount;
            Definitions = definitions;
            // The definitions keep only the latest manager built on them; a second ItemManager for
            // the same definitions replaces the first in this link.
            definitions.ItemManager = this;
        }

        /// <summary>
        /// A&lt;T&gt; starts every new item in Memory scope.
        /// </summary>
        [Serializable]
        public enum Scope
        {
            Memory = -1,
            Permanent,
            Session = 9
        }

        /// <summary>
        /// A(params RootItem[]) raises ArchivedEntry and A(RootItem) raises RemovedEntry.
        /// </summary>
        [Serializable]
        internal enum Event
        {
            UpdatedValue,
            AddEntry,
            RemovedEntry,
            ArchivedEntry
        }

        public enum PersistenceType
        {
            NotPersistent,
            Removable,
            Archivable,
            UniqueRemovable,
            Root
        }

        /// <summary>
        /// Runs before the public constructor's body, so group constructors see this manager with
        /// Definitions still null. Each getter creates its group, and the base manager stores it
        /// under its group name, so two groups that resolve to one name would throw here.
        /// </summary>
        private ItemManager() 
        {
            base.A(b());
            base.A(C());
            base.A(c());
            base.A(D());
            base.A(d());
            base.A(E());
            base.A(e());
            base.A(F());
            base.A(f());
            base.A(G());
            base.A(g());
            base.A(H());
            base.A(h());
            base.A(I());
            base.A(i());
            base.A(J());
            base.A(j());
            base.A(K());
            base.A(k());
            base.A(L());
            base.A(l());
            base.A(M());
            base.A(m());
            base.A(N());
            base.A(n());
        }

        /// <summary>
        /// Unlocked add and remove; B and b call these under callbackLock.
        /// </summary>
        private void A(Action<Event, NotifyEventArgs> callback)
        {
            EventCallback += callback;
        }

        private void a(Action<Event, NotifyEventArgs> callback)
        {
            EventCallback -= callback;
        }

        internal void B(Action<Event, NotifyEventArgs> callback)
        {
            object syncRoot = callbackLock;
            Monitor.Enter(syncRoot);
            try {
                A(callback);
            } finally {
                Monitor.Exit(syncRoot);
            }
        }

        internal void b(Action<Event, NotifyEventArgs> callback)
        {
            object syncRoot = callbackLock;
            Monitor.Enter(syncRoot);
            try {
                a(callback);
            } finally {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Subscribers run while callbackLock is held, so another thread's B, b or A waits until
        /// they return; the same thread may subscribe from inside a callback because Monitor is
        /// reentrant. An exception from a subscriber skips the remaining subscribers and propagates
        /// after the lock is released.
        /// </summary>
        internal void A(Event eventType, Type type, RootItem item, Property property = Property.None, Object value = null)
        {
            object syncRoot = callbackLock;
            Monitor.Enter(syncRoot);
            try {
                if (null != EventCallback) {
                    var args = new NotifyEventArgs(type, item, property, value);
                    EventCallback(eventType, args);
                }
            } finally {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Raises one event per type, in the order the sequence yields the types, and each event
        /// takes the lock separately.
        /// </summary>
        internal void A(Event eventType, IEnumerable<Type> types, RootItem item, Property property = Property.None, Object value = null)
        {
            foreach (var type in types)
            {
                A(eventType, type, item, property, value);
            }
        }

        /// <summary>
        /// Builds an item of the definition's item type without attaching it to any manager; a null
        /// from the factory is returned as is, and a factory result of another type makes the cast
        /// throw.
        /// </summary>
        public static T A<T>(Data.EntityDefinitionBase definition) where T : Data.EntityItemBase
        {
            if (null == (Data.EntityDefinitionBase) definition)
            {
                throw new ArgumentNullException(za.bhw.Fd());
            }

            var item = (T) Data.ItemFactory.A(definition.A());
            if (null != (Data.EntityItemBase) item)
            {
                item.aO = definition.X;
                object syncRoot = staticCreateLock;
                Monitor.Enter(syncRoot);
                try
                {
                    // The counter is static, so ids from this path run across all managers in the
                    // process: the first item gets 1, the next 2.
                    var uniqueId = staticUniqueId + 1;
                    staticUniqueId = uniqueId;
                    item.an = uniqueId;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }

                item.A(Scope.Memory);
                item.A(definition);
            }

            return item;
        }

        /// <summary>
        /// Returns the root item already held under the definition's X if it is a T; a missing
        /// item, or one of another type, leads to a new attached item.
        /// </summary>
        internal T B<T>(Data.EntityDefinitionBase definition) where T : RootItem
        {
            if (null == (Data.EntityDefinitionBase) definition)
            {
                throw new ArgumentNullException(za.bhw.Fd());
            }

            var item = b().C(definition.X) as T;
            if (null != (Data.EntityItemBase) item)
            {
                return item;
            }

            item = this.a<T>(definition);
            return item;
        }

        internal T a<T>(Data.EntityDefinitionBase definition) where T : RootItem
        {
            // A<T> builds the item, then item.A(this) attaches it to this manager.
            var item = A<T>(definition);
            item.A(this);
            return item;
        }

        /// <summary>
        /// Called both from outside and by a() while a() already holds entryLock, which Monitor's
        /// reentrancy allows.
        /// </summary>
        internal void A(uint id)
        {
            object syncRoot = entryLock;
            Monitor.Enter(syncRoot);
            try {
                idsPool.Add(id);
            } finally {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// aO keeps the id as passed, while an receives what a() grants, and the two differ when
        /// the passed id is zero or already taken.
        /// </summary>
        private void A(Data.EntityItemBase item, uint id)
        {
            if (null != (Data.EntityItemBase) item)
            {
                item.aO = id;
                item.an = a(id);
                item.A(this);
            }
        }

        /// <summary>
        /// Grants the requested id when it is nonzero and free. Otherwise it searches upward from 1
        /// for the smallest id that is not in the pool and that neither RewardDefinition.A nor
        /// ChargeDefinition.A claims. Example: with 1, 2 and 4 taken, a request for 2 yields 3,
        /// unless a reward or charge check claims 3, in which case 5 is next.
        /// </summary>
        private uint a(uint requestedId)
        {
            object syncRoot = entryLock;
            Monitor.Enter(syncRoot);
            uint id;
            try
            {
                // Marks both granted requested ids and generated ids as taken.
                if ((requestedId > 0) && !idsPool.Contains(requestedId))
                {
                    A(requestedId);
                    id = requestedId;
                }
                else
                {
                    // The search refuses to run once the pool holds int.MaxValue ids, and
                    // checked(++candidate) throws OverflowException if the search would pass
                    // uint.MaxValue.
                    if (int.MaxValue <= idsPool.Count)
                    {
                        throw new OverflowException(za.bhw.FF());
                    }

                    var candidate = 0u;
                    while (idsPool.Contains(checked(++candidate)) || RewardDefinition.A(this, candidate) || ChargeDefinition.A(this, candidate))
                    {
                    }

                    A(candidate);
                    id = candidate;
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }

            return id;
        }

        /// <summary>
        /// Fills an existing item from JSON; exceptions during parsing are caught in JsonMapper.A,
        /// so bad content returns normally.
        /// </summary>
        internal void A(Data.EntityItemBase item, string content)
        {
            if (null == (Data.EntityItemBase) item)
            {
                throw new ArgumentNullException(za.bhw.dQ());
            }

            JsonMapper.A(content, item);
        }

        /// <summary>
        /// Callbacks are stored under the type's FullName, several per type in registration order;
        /// A(RootItem) runs them when a group of that type removes an item.
        /// </summary>
        internal void A(Type type, Action<RootItem> callback)
        {
            string key = type.FullName;
            if (!removeCallback.ContainsKey(key))
            {
                removeCallback.Add(key, new List<Action<RootItem>>
                {
                    callback
                });
            }
            else
            {
                removeCallback[key].Add(callback);
            }
        }

        internal void A(params RootItem[] items)
        {
            foreach (var item in items)
            {
                // Every registered group is asked about the item's an; each group that answers
                // with a type gets its own ArchivedEntry event, and a call with no items does
                // nothing.
                foreach (var group in base.A())
                {
                    var type = group.A(item.an);
                    if (null != type)
                    {
                        A(Event.ArchivedEntry, type, item);
                    }
                }
            }
        }

        internal void a(params RootItem[] items)
        {
            foreach (var item in items)
            {
                A(item);
            }
        }

        internal void A(RootItem item)
        {
            foreach (var group in base.A())
            {
                // Each group that answers with a type first runs the removal callbacks stored for
                // that type's FullName, then raises RemovedEntry; a callback that throws stops the
                // remaining callbacks and the event.
                var type = group.a(item.an);
                if (null != type)
                {
                    string fullName = type.FullName;
                    if (removeCallback.ContainsKey(fullName))
                    {
                        removeCallback[fullName].ForEach(delegate(Action<RootItem> callback)
                        {
                            callback(item);
                        });
                    }

                    A(Event.RemovedEntry, type, item);
                }
            }
        }

        /// <summary>
        /// Both a() and TimeStamp return InternalCurrentTick as it stands.
        /// </summary>
        public Int64 a()
        {
            return InternalCurrentTick;
        }

        public Int64 TimeStamp { get { return InternalCurrentTick; } }

        /// <summary>
        /// A null definition gives 0. Resource definitions ask the resource group for a held amount
        /// and ignore predicate; other definitions count the root items for the definition,
        /// filtered by predicate when one is given.
        /// </summary>
        internal Int64 A(RootDefinition definition, bool includeArchived = false, Func<RootItem, bool> predicate = null)
        {
            Int64 count = 0;
            if (null != (Data.EntityDefinitionBase) definition)
            {
                var resource = definition as ResourceDefinition;
                if (null != (Data.EntityDefinitionBase) resource)
                {
                    count = C().GetItemAmount(resource, includeArchived);
                }
                else if (null != predicate)
                {
                    count = b().A(definition, includeArchived).Count(predicate);
                }
                else
                {
                    count = b().A(definition, includeArchived).Count;
                }
            }

            return count;
        }

        public bool Equals(ItemManager other)
        {
            // A null argument throws NullReferenceException, since other is dereferenced without a
            // check.
            return instanceNumber.Equals(other.instanceNumber);
        }

        /// <summary>
        /// Calls D on each group registered by the constructor.
        /// </summary>
        internal void B()
        {
            foreach (var group in base.A())
            {
                group.D();
            }
        }

        #region EntityCollections(集合类型)

        /// <summary>
        /// Each group getter builds its group on the first call and keeps it; since the constructor
        /// calls all of them, later calls return those same instances.
        /// </summary>
        public RootItemGroup b()
        {
            return internalRoots ?? (internalRoots = new RootItemGroup(this));
        }

        /// <summary>
        /// Named aliases: AllResourceItem is C(), AllRewardItem is d(), and Quests is J().
        /// </summary>
        public ResourceItemGroup AllResourceItem() { return C(); }

        public RewardItemGroup AllRewardItem() { return d(); }

        public QuestItemGroup Quests { get { return J(); } }

        /// <summary>
        /// The held amount of each resource, by definition id.
        /// </summary>
        public IReadOnlyDictionary<uint, long> Inherence() { return C().GroupBy(item => item.aO).ToDictionary(group => group.Key, group => group.Sum(item => item.Amount)); }

        public ResourceItemGroup C()
        {
            return internalResources ?? (internalResources = new ResourceItemGroup(this));
        }

        public IdleBuildingItemGroup c()
        {
            return internalIdleBuildings ?? (internalIdleBuildings = new IdleBuildingItemGroup(this));
        }

        public RepositoryItemGroup D()
        {
            return internalRepositories ?? (internalRepositories = new RepositoryItemGroup(this));
        }

        public RewardItemGroup d()
        {
            return internalRewards ?? (internalRewards = new RewardItemGroup(this));
        }

        public ChargeItemGroup E()
        {
            return internalCharges ?? (internalCharges = new ChargeItemGroup(this));
        }

        public BoosterItemGroup e()
        {
            return internalBoosters ?? (internalBoosters = new BoosterItemGroup(this));
        }

        public StreetItemGroup F()
        {
            return internalStreets ?? (internalStreets = new StreetItemGroup(this));
        }

        public OfferItemGroup f()
        {
            return internalOffers ?? (internalOffers = new OfferItemGroup(this));
        }

        public TileObjectItemGroup G()
        {
            return internalTileObjects ?? (internalTileObjects = new TileObjectItemGroup(this));
        }

        public PlayfieldItemGroup g()
        {
            return internalPlayfields ?? (internalPlayfields = new PlayfieldItemGroup(this));
        }

        public UserItemGroup H()
        {
            return internalUsers ?? (internalUsers = new UserItemGroup(this));
        }

        public PlayfieldZoneItemGroup h()
        {
            return internalPlayfieldZones ?? (internalPlayfieldZones = new PlayfieldZoneItemGroup(this));
        }

        public TestItemGroup I()
        {
            return internalTests ?? (internalTests = new TestItemGroup(this));
        }

        public TransactionHistoryItemGroup i()
        {
            return internalTransactionHistories ?? (internalTransactionHistories = new TransactionHistoryItemGroup(this)
                );
        }

        public QuestItemGroup J()
        {
            return internalQuests ?? (internalQuests = new QuestItemGroup(this));
        }

        public ArtifactItemGroup j()
        {
            return internalArtifacts ?? (internalArtifacts = new ArtifactItemGroup(this));
        }

        public CharacterItemGroup K()
        {
            return internalCharacters ?? (internalCharacters = new CharacterItemGroup(this));
        }

        public HarvestBuildingItemGroup k()
        {
            return internalHarvestBuildings ??
                   (internalHarvestBuildings = new HarvestBuildingItemGroup(this));
        }

        public CampaignItemGroup L()
        {
            return internalCampaigns ?? (internalCampaigns = new CampaignItemGroup(this));
        }

        public CampaignFloatingItemGroup l()
        {
            return internalCampaignsFloating ?? (internalCampaignsFloating = new CampaignFloatingItemGroup(this));
        }

        public ProbabilityItemGroup M()
        {
            return internalProbabilities ?? (internalProbabilities = new ProbabilityItemGroup(this));
        }

        public DemandItemGroup m()
        {
            return internalDemands ?? (internalDemands = new DemandItemGroup(this));
        }

        public DemandOfferItemGroup N()
        {
            return internalDemandOffers ?? (internalDemandOffers = new DemandOfferItemGroup(this));
        }

        public WidgetItemGroup n()
        {
            return internalWidgets ?? (internalWidgets = new WidgetItemGroup(this));
        }

        #endregion

        private readonly object callbackLock = new object();
        /// <summary>
        /// Ids granted by a() or added through A(uint); a() treats any id here as taken.
        /// </summary>
        private readonly ICollection<uint> idsPool = new EnhancedHashSet<uint>(512);
        private readonly object entryLock = new object();
        /// <summary>
        /// Removal callbacks keyed by Type.FullName, filled by A(Type, Action) and read by
        /// A(RootItem).
        /// </summary>
        private readonly IDictionary<string, List<Action<RootItem>>> removeCallback = new Dictionary<string, List<Action<RootItem>>>();

        internal Int64 InternalCurrentTick;

        /// <summary>
        /// Shared by every manager and advanced under staticCreateLock in A&lt;T&gt;.
        /// </summary>
        private static uint staticUniqueId;
        private static Int64 instanceCount;
        private readonly Int64 instanceNumber;
        private static readonly object staticCreateLock = new object();

        /// <summary>
        /// Multicast handler, changed through B and b and invoked by A(Event, ...), each under
        /// callbackLock.
        /// </summary>
        private Action<Event, NotifyEventArgs> EventCallback;

        #region 物品的所有可操作类型

        private RootItemGroup internalRoots;
        private ResourceItemGroup internalResources;
        private IdleBuildingItemGroup internalIdleBuildings;
        private RepositoryItemGroup internalRepositories;
        private RewardItemGroup internalRewards;
        private ChargeItemGroup internalCharges;
        private BoosterItemGroup internalBoosters;
        private StreetItemGroup internalStreets;
        private OfferItemGroup internalOffers;
        private TileObjectItemGroup internalTileObjects;
        private PlayfieldItemGroup internalPlayfields;
        private UserItemGroup internalUsers;
        private PlayfieldZoneItemGroup internalPlayfieldZones;
        private TestItemGroup internalTests;
        private TransactionHistoryItemGroup internalTransactionHistories;
        private QuestItemGroup internalQuests;
        private ArtifactItemGroup internalArtifacts;
        private CharacterItemGroup internalCharacters;
        private HarvestBuildingItemGroup internalHarvestBuildings;
        private CampaignItemGroup internalCampaigns;
        private CampaignFloatingItemGroup internalCampaignsFloating;
        private ProbabilityItemGroup internalProbabilities;
        private DemandItemGroup internalDemands;
        private DemandOfferItemGroup internalDemandOffers;
        private WidgetItemGroup internalWidgets;

        #endregion
    }
}
