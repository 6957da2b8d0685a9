/*
 * Holds an object placed on a tile playfield: its tile position, rotation, timing values, counters
 * and upgrade links, persisted through ProtoBuf and Common.Serialization. Footprint tests derive a
 * rectangle from the position: X runs from h()-(BS-1) up to h(), and Z from i() up to i()+(BT-1).
 * Placement checks combine a collision test against other TileObjectItems in the playfield stock
 * (TileObjectCompare) with zone tests against PlayfieldZoneDefinition lists. The value setters
 * write the field and, when a Manager is attached, raise an UpdatedValue event. A(ItemManager)
 * resolves the definition before attaching the item.
 */
namespace Life.Model
{
    using Common.Linq;
    using Common.Serialization;
    using Life.Model.Data;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    /// <summary>
    /// ProtoInclude lets a serialized TileObjectItem reference carry an IdleBuildingItem,
    /// StreetItem or HarvestBuildingItem; changing one of these numbers stops stored data from
    /// reading back as the right subtype.
    /// </summary>
    [ProtoContract, ProtoInclude(0x2715, typeof(IdleBuildingItem)), ProtoInclude(0x271c, typeof(StreetItem)), ProtoInclude(0x2745, typeof(HarvestBuildingItem))]
    public class TileObjectItem : RootItem
    {
        /// <summary>
        /// Built on first use by B(); E() walks it recursively.
        /// </summary>
        private ItemCollection<TileObjectItem> internalUpgradedTo;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IBehaviourContainer behaviourContainer;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TileObjectViewState viewState;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TileObjectActionState actionState;
        /// <summary>
        /// Holds the cast made by F().
        /// </summary>
        private TileObjectDefinition castedDefinition;
        private byte internalRotation;
        private int internalPositionTileX;
        private int internalPositionTileZ;
        /// <summary>
        /// Starting at long.MinValue means j() is never later than any now, so a(now) reports 1
        /// until a finish time is set.
        /// </summary>
        private long internalConstructTimeFinish = -9223372036854775808L;
        private long internalConstructFinishRewarded;
        private long internalConstructStartRewarded;
        private long internalDestructFinishRewarded;
        private long internalDestructStartRewarded;
        private long internalConstructTimeFinished;
        /// <summary>
        /// Same starting value for p(), so A(now) reports 1 until a finish time is set.
        /// </summary>
        private long internalDestructTimeFinish = -9223372036854775808L;
        private uint internalRepairTimeFinishedCount;
        private uint internalPlacedOnPlayfieldCount;
        private long internalDestructTimeFinished;
        /// <summary>
        /// Built on first use by T() from internalUpgradeFromItemsIds; the id array is what gets
        /// persisted through CK.
        /// </summary>
        private ItemCollection<TileObjectItem> internalUpgradeFromItems;
        /// <summary>
        /// Empty rather than null, so T() starts from an empty list when nothing has been loaded.
        /// </summary>
        private uint[] internalUpgradeFromItemsIds = new uint[0];
        private uint internalConstructBoostedCount;
        private uint internalDestructBoostedCount;
        private long internalConstructInitialTimeFinished;
        private long internalConstructVanillaTimeFinished;

        internal TileObjectItem()
        {
        }

        /// <summary>
        /// Created on first call with this item as owner, and the same instance is returned
        /// afterwards; unlike T(), it is not seeded from a stored id list.
        /// </summary>
        public new ItemCollection<TileObjectItem> B()
        {
            if (null == this.internalUpgradedTo)
            {
                this.internalUpgradedTo = new ItemCollection<TileObjectItem>(this);
            }
            return this.internalUpgradedTo;
        }

        public new IBehaviourContainer b() => 
            this.behaviourContainer;

        public void A(IBehaviourContainer container)
        {
            this.behaviourContainer = container;
        }

        /// <summary>
        /// C(), State, ViewState() and GetEntityState() all return the same viewState field, which
        /// only the internal A(TileObjectViewState) sets.
        /// </summary>
        public TileObjectViewState C() => 
            this.viewState;

        public TileObjectViewState State => this.viewState;

        public TileObjectViewState ViewState() => this.viewState;

        /// <summary>
        /// RootDefinition, TileObjectDefinition, GetDefinition() and Definition all go through F(),
        /// so they share its cached cast.
        /// </summary>
        public TileObjectDefinition RootDefinition => this.F();
        public TileObjectDefinition TileObjectDefinition => this.F();
        public TileObjectDefinition GetDefinition() => this.F();
        public TileObjectActionState ActionState => this.c();
        public string ConstructAsset => this.D();
        /// <summary>
        /// The setters go through a(int) and b(int), so moving the object raises an UpdatedValue
        /// event when a Manager is attached.
        /// </summary>
        public int PositionTileX { get { return this.h(); } set { this.a(value); } }
        public int PositionTileZ { get { return this.i(); } set { this.b(value); } }
        /// <summary>
        /// The object's height in tiles, as its definition gives it (DimensionTileHeight).
        /// </summary>
        public float Height { get { return this.F().Bs; } }
        public byte Rotation { get { return this.g(); } set { this.a(value); } }
        /// <summary>
        /// IsPlaceable requires the footprint inside the zones' bounding box and clear of blocked
        /// zones, through b; IsFootprintWithCollisionDetectionValid only requires overlap with some
        /// zone, through B. Both also reject overlap with other objects.
        /// </summary>
        public bool IsPlaceable(PlayfieldItem playfield, int posX, int posZ) => this.b(playfield, posX, posZ);
        public bool IsFootprintWithCollisionDetectionValid(PlayfieldItem playfield, int posX, int posZ) => this.B(playfield, posX, posZ);
        public bool IsInside(PlayfieldItem playfield) => this.A(playfield);
        /// <summary>
        /// Read from the definition's BV, not stored on the item.
        /// </summary>
        public ushort Level => this.F().BV;
        public TileObjectViewState GetEntityState() => this.viewState;
        /// <summary>
        /// Widgets are matched to this item by a WidgetOwnerItemId equal to Id.
        /// </summary>
        public IEnumerable<WidgetItem> Contents => this.Manager.n().Where(widget => widget.WidgetOwnerItemId == this.Id);
        public uint GenericContent => this.Id;
        /// <summary>
        /// Passes this item itself to transform and returns whatever it gives back.
        /// </summary>
        public object TransformProperty(Func<object, object> transform) => transform(this);

        internal void A(TileObjectViewState state)
        {
            this.viewState = state;
        }

        public TileObjectActionState c() => 
            this.actionState;

        internal void A(TileObjectActionState state)
        {
            this.actionState = state;
        }

        /// <summary>
        /// Turns an empty Bx into null, so callers need only a null check.
        /// </summary>
        public string D()
        {
            if (!string.IsNullOrEmpty(this.F().Bx))
            {
                return this.F().Bx;
            }
            return null;
        }

        /// <summary>
        /// Only when there is exactly one upgrade-from item is there a result; zero or several
        /// items give null.
        /// </summary>
        public TileObjectDefinition d()
        {
            if (this.T().Count == 1)
            {
                TileObjectItem upgradeFrom = this.T().First;
                return upgradeFrom.F();
            }
            return null;
        }

        /// <summary>
        /// Recurses over the upgradedTo items from B(). For the HarvestBuildingPlantDecay family
        /// the result is just the negation of base.b(). Otherwise an item with base.b() false gives
        /// true, and one with base.b() true gives true only if some item in B() gives true.
        /// Example: item P has base.b() true and upgrades to Q with base.b() false; Q gives true,
        /// so P gives true.
        /// </summary>
        internal bool E()
        {
            if (((EntityDefinitionBase) this.F()).Family == Family.HarvestBuildingPlantDecay)
            {
                return !base.b();
            }
            bool result = true;
            if (base.b())
            {
                result = false;
                foreach (TileObjectItem upgradedTo in this.B())
                {
                    if (upgradedTo.E())
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A null itemManager does nothing. When aO is positive the definition is looked up first,
        /// and if none is found the method returns before base.a runs, so the item is neither
        /// attached nor registered. With aO zero no definition is assigned. After base.a the
        /// definition is set, then the item is added to the group from f() and passed to
        /// itemManager.b().
        /// </summary>
        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                TileObjectDefinition definition = null;
                if (0 < base.aO)
                {
                    definition = itemManager.Definitions.TileObjects.A(base.aO);
                    if (null == definition)
                    {
                        return;
                    }
                }
                base.a(itemManager);
                if ((0 < base.aO) && (itemManager != null))
                {
                    base.A((EntityDefinitionBase) definition);
                }
                this.f().a(this);
                itemManager.b().a((RootItem) this);
            }
        }

        /// <summary>
        /// False only when the rotation and both coordinates equal the stored ones and the
        /// playfield stock already contains this item; any change, or absence from the stock, gives
        /// true.
        /// </summary>
        public bool A(int overridePosX, int overridePosZ, byte overrideRotation, PlayfieldItem playfield) => 
            (((this.g() != overrideRotation) || (this.h() != overridePosX)) || ((this.i() != overridePosZ) || !playfield.EnumerateStock().Contains(this)));

        /// <summary>
        /// True when no other object's footprint overlaps this one placed at the override position;
        /// Equals skips this item itself, and an empty list gives true.
        /// </summary>
        public bool A(IEnumerable<TileObjectItem> currentTileObjects, int overridePosX, int overridePosZ)
        {
            TileObjectCompare comparer = new TileObjectCompare();
            return !currentTileObjects.Any<TileObjectItem>(t => !t.Equals(this) && (0 == comparer.A(this, t, overridePosX, overridePosZ)));
        }

        /// <summary>
        /// With anyOverlap true, succeeds when the footprint at (posX, posZ) overlaps at least one
        /// zone, tested against each zone's A()/B() X bounds and a()/b() Z bounds. With false, all
        /// zones are merged into one bounding box and the whole footprint must lie inside it, so
        /// positions in gaps between zones still pass. Empty zones give false in both modes,
        /// because the bounds stay at int.MaxValue and int.MinValue and no footprint fits them.
        /// </summary>
        private bool MatchesZones(IEnumerable<PlayfieldZoneDefinition> zones, int posX, int posZ, bool anyOverlap)
        {
            if (anyOverlap)
            {
                foreach (PlayfieldZoneDefinition zone in zones)
                {
                    // Example: BS 3 with posX 10 spans X 8..10; a zone with A() 5 and B() 8
                    // matches on X because 10 >= 5 and 8 <= 8.
                    if ((posX >= (int) zone.Points.A()) && ((posX - (int) (this.F().BS - 1u)) <= (int) zone.Points.B()) && (posZ <= (int) zone.Points.b()) && ((posZ + (int) (this.F().BT - 1u)) >= (int) zone.Points.a()))
                    {
                        return true;
                    }
                }
                return false;
            }
            // The bounds start inverted so that the first zone sets all four of them.
            int minX = 0x7fffffff;
            int maxX = -2147483648;
            int minZ = 0x7fffffff;
            int maxZ = -2147483648;
            foreach (PlayfieldZoneDefinition definition in zones)
            {
                PlayfieldZoneDefinition.ZonePoints points = definition.Points;
                int zoneMinX = (int) points.A();
                int zoneMaxX = (int) points.B();
                int zoneMinZ = (int) points.a();
                int zoneMaxZ = (int) points.b();
                if (zoneMinX < minX)
                {
                    minX = zoneMinX;
                }
                if (zoneMaxX > maxX)
                {
                    maxX = zoneMaxX;
                }
                if (zoneMinZ < minZ)
                {
                    minZ = zoneMinZ;
                }
                if (zoneMaxZ > maxZ)
                {
                    maxZ = zoneMaxZ;
                }
            }
            // Example: zones spanning X 0..9 and 20..29 give 0..29; posX 15 with BS 4 spans 12..15
            // and passes on X even though no zone covers it.
            return ((posX <= maxX) && ((posX - (int) (this.F().BS - 1u)) >= minX)) && ((posZ >= minZ) && ((posZ + (int) (this.F().BT - 1u)) <= maxZ));
        }

        private bool OverlapsAnyZone(IEnumerable<PlayfieldZoneDefinition> zones) => 
            this.MatchesZones(zones, this.h(), this.i(), true);

        /// <summary>
        /// Same overlap test as MatchesZones with anyOverlap true, written as the negation of four
        /// separation checks: a zone is passed over only if it lies wholly beyond one side of the
        /// footprint on X or Z.
        /// </summary>
        private bool IntersectsAnyZone(IEnumerable<PlayfieldZoneDefinition> zones, int overridePosX, int overridePosZ) => 
            zones.Any<PlayfieldZoneDefinition>(zone => !(((int) zone.Points.B() < (overridePosX - (int) (this.F().BS - 1u))) || ((int) zone.Points.A() > overridePosX) || ((int) zone.Points.a() > (overridePosZ + (int) (this.F().BT - 1u))) || ((int) zone.Points.b() < overridePosZ)));

        /// <summary>
        /// Checks the stored footprint against the single definition of zoneItem.
        /// </summary>
        public bool A(PlayfieldZoneItem zoneItem) => 
            this.IntersectsAnyZone(new PlayfieldZoneDefinition[] { zoneItem.CastedDefinition }, this.h(), this.i());

        public bool A(PlayfieldItem playfield) => 
            this.A(playfield, this.h(), this.i());

        /// <summary>
        /// Overlap with any zone from PlayfieldZoneDefinition.A for the playfield's Manager is
        /// enough; full containment is not required.
        /// </summary>
        public bool A(PlayfieldItem playfield, int overridePosX, int overridePosZ) => 
            this.MatchesZones(PlayfieldZoneDefinition.A(((EntityItemBase) playfield).Manager), overridePosX, overridePosZ, true);

        /// <summary>
        /// The stricter check: the footprint must sit within the bounding box of the zones from
        /// PlayfieldZoneDefinition.A and must not overlap any zone from PlayfieldZoneDefinition.a.
        /// The second list is only fetched when the first test passes.
        /// </summary>
        public bool a(PlayfieldItem playfield, int overridePosX, int overridePosZ)
        {
            if (this.MatchesZones(PlayfieldZoneDefinition.A(((EntityItemBase) playfield).Manager), overridePosX, overridePosZ, false))
            {
                IEnumerable<PlayfieldZoneDefinition> blockedZones = PlayfieldZoneDefinition.a(((EntityItemBase) playfield).Manager);
                return !this.IntersectsAnyZone(blockedZones, overridePosX, overridePosZ);
            }
            return false;
        }

        /// <summary>
        /// Half-open tile test: X in (h()-BS, h()] and Z in [i(), i()+BT). Example: h() 5 with BS 2
        /// covers X 4 and 5; posX 4 passes since 5 &gt;= 4 and 3 &lt; 4. The long arithmetic keeps
        /// the sums from overflowing int.
        /// </summary>
        public bool A(int posX, int posZ) => 
            (((this.h() >= posX) && ((this.h() - ((long) this.F().BS)) < posX)) && ((this.i() <= posZ) && ((this.i() + ((long) this.F().BT)) > posZ)));

        public bool a(PlayfieldItem playfield) => 
            this.B(playfield, this.h(), this.i());

        /// <summary>
        /// Collision with other TileObjectItems in the stock is checked first; the zone lookup runs
        /// only when there is none.
        /// </summary>
        public bool B(PlayfieldItem playfield, int overridePosX, int overridePosZ)
        {
            IEnumerable<TileObjectItem> enumerable = playfield.EnumerateStock().OfType<TileObjectItem>();
            return (this.A(enumerable, overridePosX, overridePosZ) && this.A(playfield, overridePosX, overridePosZ));
        }

        /// <summary>
        /// Same collision test as B, combined with the containment and blocked-zone check of
        /// a(playfield, x, z).
        /// </summary>
        public bool b(PlayfieldItem playfield, int overridePosX, int overridePosZ)
        {
            IEnumerable<TileObjectItem> enumerable = playfield.EnumerateStock().OfType<TileObjectItem>();
            return (this.A(enumerable, overridePosX, overridePosZ) && this.a(playfield, overridePosX, overridePosZ));
        }

        /// <summary>
        /// Uses all PlayfieldZones entries in the Manager's definitions rather than a per-playfield
        /// list, at the stored position.
        /// </summary>
        public bool e() => 
            this.OverlapsAnyZone((IEnumerable<PlayfieldZoneDefinition>) base.Manager.Definitions.PlayfieldZones.Entries);

        /// <summary>
        /// Fraction of the countdown to p() already used, with BX times 10,000,000 as the full
        /// duration. The n() terms cancel, so elapsed is the duration minus the time left until
        /// p(). Example: BX 1 gives a duration of 10,000,000; with p() 2,500,000 past now, elapsed
        /// is 7,500,000 and the result is 0.75. A BX of zero or less, or a p() not after now, gives
        /// 1. The result is not clamped and drops below 0 when more than the duration remains.
        /// </summary>
        public float A(long now)
        {
            if ((0f < this.F().BX) && (this.p() > now))
            {
                long duration = (long) (this.F().BX * 1E+07f);
                long elapsed = (now - this.n()) + ((this.n() + duration) - this.p());
                return ((float) elapsed) / ((float) duration);
            }
            return 1f;
        }

        /// <summary>
        /// Same calculation using Bt for the duration and j() as the finish time; the l() terms
        /// cancel in the same way.
        /// </summary>
        public float a(long now)
        {
            if ((0f < this.F().Bt) && (this.j() > now))
            {
                long duration = (long) (this.F().Bt * 1E+07f);
                long elapsed = (now - this.l()) + ((this.l() + duration) - this.j());
                return ((float) elapsed) / ((float) duration);
            }
            return 1f;
        }

        /// <summary>
        /// Returns the other objects whose footprints overlap this one placed at the override
        /// position, gathered by ToArray; the counterpart of A(currentTileObjects, x, z), which
        /// only reports whether any exist.
        /// </summary>
        public IEnumerable<TileObjectItem> a(IEnumerable<TileObjectItem> currentTileObjects, int overridePosX, int overridePosZ)
        {
            TileObjectCompare comparer = new TileObjectCompare();
            IEnumerable<TileObjectItem> enumerable = currentTileObjects.Where<TileObjectItem>((System.Func<TileObjectItem, bool>) (t => (0 == comparer.A(this, t, overridePosX, overridePosZ)) && !t.Equals(this)));
            return enumerable.ToArray<TileObjectItem>();
        }

        /// <summary>
        /// Appends X, Z, p() and s() to the base text, using a format string fetched at run time.
        /// </summary>
        public override string ToString() => 
            (base.ToString() + string.Format(za.bhw.yl(), new object[] { this.h(), this.i(), this.p(), this.s() }));

        public new TileObjectDefinition Definition { get { return F(); } }
        /// <summary>
        /// Casts base.definition on first call and keeps the result. While base.definition is null
        /// the cast is retried on each call, but once a non-null cast is stored, a definition
        /// assigned later is not picked up here.
        /// </summary>
        public TileObjectDefinition F()
        {
            if (null == this.castedDefinition)
            {
                this.castedDefinition = (TileObjectDefinition) base.definition;
            }
            return this.castedDefinition;
        }

        /// <summary>
        /// Null when the item has no Manager.
        /// </summary>
        public TileObjectItemGroup f() => 
            (base.Manager == null) ? null : base.Manager.G();

        /// <summary>
        /// Collects other objects whose footprint overlaps or touches this one, diagonals included,
        /// because each bound is widened by one tile before the interval test. Example: this at h()
        /// 5 with BS 2 spans X 4..5; an object at h() 3 with BS 1 spans X 3..3 and passes on X
        /// because 3 &gt;= 4 - 1.
        /// </summary>
        public IEnumerable<TileObjectItem> A(IEnumerable<TileObjectItem> currentTileObjects)
        {
            List<TileObjectItem> neighbours = new List<TileObjectItem>();
            long minX = this.h() - (this.F().BS - 1);
            int maxX = this.h();
            int minZ = this.i();
            long maxZ = this.i() + (this.F().BT - 1);
            using (IEnumerator<TileObjectItem> enumerator = currentTileObjects.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TileObjectItem current = enumerator.Current;
                    if (this != current)
                    {
                        long otherMinX = current.h() - (current.F().BS - 1);
                        int otherMaxX = current.h();
                        int otherMinZ = current.i();
                        long otherMaxZ = current.i() + (current.F().BT - 1);
                        if ((((otherMaxX >= (minX - 1L)) && (otherMinX <= (maxX + 1))) && (otherMaxZ >= (minZ - 1))) && (otherMinZ <= (maxZ + 1L)))
                        {
                            neighbours.Add(current);
                        }
                    }
                }
            }
            return neighbours;
        }

        /// <summary>
        /// Type list passed with the UpdatedValue events raised by the setters.
        /// </summary>
        internal override Type[] A() => 
            types;

        /// <summary>
        /// Marks these items as Archivable for ItemManager persistence.
        /// </summary>
        internal override ItemManager.PersistenceType a() => 
            ItemManager.PersistenceType.Archivable;

        /// <summary>
        /// The ProtoMember number and the P26 name tie this value to stored data, as they do for
        /// the other persisted properties below.
        /// </summary>
        [Common.Serialization.Property(PropertyName="P26"), ProtoMember(0x1a), DefaultValue(0)]
        internal byte Cd
        {
            get => 
                this.internalRotation;
            set => 
                this.internalRotation = value;
        }

        public byte g() => 
            this.Cd;

        /// <summary>
        /// Writes through Cd and then, if a Manager is attached, raises UpdatedValue with the type
        /// list from A() and the rotation Property id. Writing Cd directly, as ProtoBuf does when
        /// reading, raises no event.
        /// </summary>
        public void a(byte value)
        {
            this.Cd = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectRotation, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P27"), DefaultValue(0), ProtoMember(0x1b)]
        internal int CE
        {
            get => 
                this.internalPositionTileX;
            set => 
                this.internalPositionTileX = value;
        }

        /// <summary>
        /// The footprint's maximum X; the footprint extends BS-1 tiles from here toward lower X.
        /// </summary>
        public int h() => 
            this.CE;

        public void a(int value)
        {
            this.CE = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectPositionTileX, value);
            }
        }

        [ProtoMember(0x1c), Common.Serialization.Property(PropertyName="P28"), DefaultValue(0)]
        internal int Ce
        {
            get => 
                this.internalPositionTileZ;
            set => 
                this.internalPositionTileZ = value;
        }

        /// <summary>
        /// The footprint's minimum Z; the footprint extends BT-1 tiles from here toward higher Z.
        /// </summary>
        public int i() => 
            this.Ce;

        public void b(int value)
        {
            this.Ce = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectPositionTileZ, value);
            }
        }

        /// <summary>
        /// The DefaultValue matches the long.MinValue initializer, so an unset finish time is left
        /// out when writing.
        /// </summary>
        [ProtoMember(0x34), DefaultValue(-9223372036854775808L), Common.Serialization.Property(PropertyName="P52")]
        internal long CF
        {
            get => 
                this.internalConstructTimeFinish;
            set => 
                this.internalConstructTimeFinish = value;
        }

        /// <summary>
        /// Read by a(now) as the finish time of its countdown.
        /// </summary>
        public long j() => 
            this.CF;

        public void b(long value)
        {
            this.CF = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructTimeFinish, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P54"), DefaultValue(0), ProtoMember(0x36)]
        internal long Cf
        {
            get => 
                this.internalConstructFinishRewarded;
            set => 
                this.internalConstructFinishRewarded = value;
        }

        public long k() => 
            this.Cf;

        public void c(long value)
        {
            this.Cf = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructFinishRewarded, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P55"), DefaultValue(0), ProtoMember(0x37)]
        internal long CG
        {
            get => 
                this.internalConstructStartRewarded;
            set => 
                this.internalConstructStartRewarded = value;
        }

        /// <summary>
        /// Cancels out of a(now), so its value does not change that result.
        /// </summary>
        public long l() => 
            this.CG;

        public void d(long value)
        {
            this.CG = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructStartRewarded, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P64"), ProtoMember(0x40), DefaultValue(0)]
        internal long Cg
        {
            get => 
                this.internalDestructFinishRewarded;
            set => 
                this.internalDestructFinishRewarded = value;
        }

        public long m() => 
            this.Cg;

        public void e(long value)
        {
            this.Cg = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectDestructFinishRewarded, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P66"), DefaultValue(0), ProtoMember(0x42)]
        internal long CH
        {
            get => 
                this.internalDestructStartRewarded;
            set => 
                this.internalDestructStartRewarded = value;
        }

        /// <summary>
        /// Appears in A(now) but cancels out of its result.
        /// </summary>
        public long n() => 
            this.CH;

        public void f(long value)
        {
            this.CH = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectDestructStartRewarded, value);
            }
        }

        [ProtoMember(0x4b), DefaultValue(0), Common.Serialization.Property(PropertyName="P75")]
        internal long Ch
        {
            get => 
                this.internalConstructTimeFinished;
            set => 
                this.internalConstructTimeFinished = value;
        }

        public long o() => 
            this.Ch;

        public void g(long value)
        {
            this.Ch = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructTimeFinished, value);
            }
        }

        /// <summary>
        /// The DefaultValue matches the long.MinValue initializer, so an unset finish time is left
        /// out when writing.
        /// </summary>
        [Common.Serialization.Property(PropertyName="P84"), DefaultValue(-9223372036854775808L), ProtoMember(0x54)]
        internal long CI
        {
            get => 
                this.internalDestructTimeFinish;
            set => 
                this.internalDestructTimeFinish = value;
        }

        /// <summary>
        /// Read by A(now) as the finish time and printed by ToString.
        /// </summary>
        public long p() => 
            this.CI;

        public void h(long value)
        {
            this.CI = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectDestructTimeFinish, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P99"), ProtoMember(0x63), DefaultValue(0)]
        internal uint Ci
        {
            get => 
                this.internalRepairTimeFinishedCount;
            set => 
                this.internalRepairTimeFinishedCount = value;
        }

        public uint q() => 
            this.Ci;

        public void a(uint value)
        {
            this.Ci = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectRepairTimeFinishedCount, value);
            }
        }

        [ProtoMember(100), Common.Serialization.Property(PropertyName="P100"), DefaultValue(0)]
        internal uint CJ
        {
            get => 
                this.internalPlacedOnPlayfieldCount;
            set => 
                this.internalPlacedOnPlayfieldCount = value;
        }

        public uint r() => 
            this.CJ;

        public void b(uint value)
        {
            this.CJ = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectPlacedOnPlayfieldCount, value);
            }
        }

        [Common.Serialization.Property(PropertyName="P132"), DefaultValue(0), ProtoMember(0x84)]
        internal long Cj
        {
            get => 
                this.internalDestructTimeFinished;
            set => 
                this.internalDestructTimeFinished = value;
        }

        /// <summary>
        /// Printed by ToString after p().
        /// </summary>
        public long s() => 
            this.Cj;

        public void i(long value)
        {
            this.Cj = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectDestructTimeFinished, value);
            }
        }

        /// <summary>
        /// Created on first call with this item as owner and seeded from the stored id array; ids
        /// assigned through CK after that are not applied to the collection.
        /// </summary>
        public ItemCollection<TileObjectItem> T()
        {
            if (null == this.internalUpgradeFromItems)
            {
                this.internalUpgradeFromItems = new ItemCollection<TileObjectItem>(this);
                this.internalUpgradeFromItems.SetIdList(this.internalUpgradeFromItemsIds);
            }
            return this.internalUpgradeFromItems;
        }

        /// <summary>
        /// The getter refreshes the id array from T(), creating the collection if needed, and
        /// returns null for an empty list to match DefaultValue(null). The setter only stores the
        /// array, which T() reads when it first builds the collection.
        /// </summary>
        [ProtoMember(0x88), DefaultValue(null), Common.Serialization.Property(PropertyName="P136")]
        internal uint[] CK
        {
            get
            {
                this.internalUpgradeFromItemsIds = this.T().GetIdList();
                return ((this.internalUpgradeFromItemsIds.Length != 0) ? this.internalUpgradeFromItemsIds : null);
            }
            set => 
                this.internalUpgradeFromItemsIds = value;
        }

        [DefaultValue(0), Common.Serialization.Property(PropertyName="P140"), ProtoMember(140)]
        internal uint Ck
        {
            get => 
                this.internalConstructBoostedCount;
            set => 
                this.internalConstructBoostedCount = value;
        }

        public uint u() => 
            this.Ck;

        public void c(uint value)
        {
            this.Ck = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructBoostedCount, value);
            }
        }

        [ProtoMember(0x8d), DefaultValue(0), Common.Serialization.Property(PropertyName="P141")]
        internal uint CL
        {
            get => 
                this.internalDestructBoostedCount;
            set => 
                this.internalDestructBoostedCount = value;
        }

        public uint v() => 
            this.CL;

        public void d(uint value)
        {
            this.CL = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectDestructBoostedCount, value);
            }
        }

        [ProtoMember(0xae), Common.Serialization.Property(PropertyName="P174"), DefaultValue(0)]
        internal long Cl
        {
            get => 
                this.internalConstructInitialTimeFinished;
            set => 
                this.internalConstructInitialTimeFinished = value;
        }

        public long w() => 
            this.Cl;

        public void j(long value)
        {
            this.Cl = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructInitialTimeFinished, value);
            }
        }

        [ProtoMember(0xaf), Common.Serialization.Property(PropertyName="P175"), DefaultValue(0)]
        internal long CM
        {
            get => 
                this.internalConstructVanillaTimeFinished;
            set => 
                this.internalConstructVanillaTimeFinished = value;
        }

        public long x() => 
            this.CM;

        public void k(long value)
        {
            this.CM = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.A(), this, Property.TileObjectConstructVanillaTimeFinished, value);
            }
        }

        /// <summary>
        /// The base type first, then this type; returned by A() for events.
        /// </summary>
        private static Type[] types = new Type[] { typeof(RootItem), typeof(TileObjectItem) };

        /// <summary>
        /// Reports whether two footprints overlap (0) or which side separates them, rather than
        /// giving a total order. X is tested before Z; 1 means x lies wholly at lower X or wholly
        /// at higher Z than y, and -1 means the opposite.
        /// </summary>
        private sealed class TileObjectCompare : Comparer<TileObjectItem>
        {
            public TileObjectCompare() : base()
            {
            }

            /// <summary>
            /// Example: y with h() 10 and BS 3 spans X 8..10; x with h() 7 ends at 7, and 7 &lt;=
            /// 10 - 3 gives 1.
            /// </summary>
            public override int Compare(TileObjectItem x, TileObjectItem y)
            {
                if (x.h() <= (y.h() - y.F().BS))
                {
                    return 1;
                }
                if ((x.h() - x.F().BS) >= y.h())
                {
                    return -1;
                }
                if ((x.i() + x.F().BT) <= y.i())
                {
                    return -1;
                }
                if (x.i() >= (y.i() + y.F().BT))
                {
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Same tests with x's stored position replaced by xPosX and xPosY, so a move can be
            /// checked before it is made; y keeps its stored position. xPosY is compared with Z
            /// values.
            /// </summary>
            public int A(TileObjectItem x, TileObjectItem y, int xPosX, int xPosY)
            {
                if (xPosX <= (y.h() - y.F().BS))
                {
                    return 1;
                }
                if ((xPosX - x.F().BS) >= y.h())
                {
                    return -1;
                }
                if ((xPosY + x.F().BT) <= y.i())
                {
                    return -1;
                }
                if (xPosY >= (y.i() + y.F().BT))
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
