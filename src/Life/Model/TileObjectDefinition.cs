/*
 * Holds the serialized data for one kind of tile-placed object and the rules that act on it:
 * footprint size, level, construct and destruct times, asset ids, and several lists of reward ids.
 * Reward ids arrive through protobuf-net and are resolved into cached lists through
 * Manager.Rewards the first time each list is read. Placement checks run in two stages. First the
 * footprint is tested with CompareFootprints against items already in a playfield's stock, then
 * against the manager's playfield zone definitions. Other members find stock items of this
 * definition, walk the chain of higher-level definitions reached through construct offers, and
 * register the definition with a DefinitionManager.
 */
using Common.Collection;
using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Life.Model.Data;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Life.Model
{
    /// <summary>
    /// protobuf-net writes subtype data under these ProtoInclude tags, and they share a number
    /// space with this type's ProtoMember tags. A new member or subtype needs a tag that neither
    /// already uses, and changing an existing tag breaks reading data already written.
    /// </summary>
    [ProtoContract]
    [ProtoInclude( 10005, typeof( IdleBuildingDefinition ) )]
    [ProtoInclude( 10012, typeof( StreetDefinition ) )]
    [ProtoInclude( 10053, typeof( HarvestBuildingDefinition ) )]
    public class TileObjectDefinition : RootDefinition
    {
        /// <summary>
        /// The dimension fields start at 1 to match the DefaultValue(1) on their properties.
        /// protobuf-net skips writing a value equal to DefaultValue and leaves the field alone on
        /// read, so the initializer is what restores that value. The level, destruct duration and
        /// construct asset fields below rely on the same pairing.
        /// </summary>
        private uint internalDimensionTileWidth = 1;
        private uint internalDimensionTileHeight = 1;
        private uint internalDimensionTileDepth = 1;
        private float internalConstructTimeDuration;
        /// <summary>
        /// Each reward-list cache stays null until its getter (D, E, f, g, h or j) first builds it
        /// from the matching id array. From then on the cached list is returned, and later changes
        /// to the ids are not seen.
        /// </summary>
        private ICollection<RewardDefinition> internalConstructStartRewardsList;
        /// <summary>
        /// The raw id arrays are hidden from debugger displays and are set through the internal id
        /// properties.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] constructStartRewardIds;
        private ICollection<RewardDefinition> internalInventoryPendingRewardsList;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] inventoryPendingRewardIds;
        private ushort internalBuildingLevel = 1;
        private ICollection<RewardDefinition> internalConstructFinishRewardsList;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] constructFinishRewardIds;
        private ICollection<RewardDefinition> internalDestructStartRewardsList;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] destructStartRewardIds;
        private ICollection<RewardDefinition> internalDestructFinishRewardsList;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] destructFinishRewardIds;
        private float internalDestructTimeDuration = 1f;
        private string internalConstructAsset = string.Empty;
        private ICollection<RewardDefinition> internalConstructFinishRewardLoansList;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private uint[] constructFinishRewardLoanIds;

        /// <summary>
        /// Internal, so code outside this assembly cannot create instances directly.
        /// </summary>
        internal TileObjectDefinition()
        {
        }

        /// <summary>
        /// Returns true only when the existing count plus quantity would be more than the Limit.
        /// If Limit is zero or less there is no limit, so this never reports a breach. Throws if
        /// quantity is zero, but a negative quantity is allowed.
        /// </summary>
        public override bool ExceedsLimit( ItemManager itemManager, int quantity )
        {
            if( null == itemManager )
            {
                throw new ArgumentNullException( "itemManager" );
            }
            if( 0 == quantity )
            {
                throw new ArgumentException( "quantity" );
            }
            if( 0 >= Limit )
            {
                return false;
            }
            // Counts the existing items returned by the item manager's lookup for this definition.
            // Only items whose E() is true are counted, so items failing E() do not use up the
            // limit.
            var current = itemManager.G().A( this, true );
            var existingCount = Enumerable.Count<TileObjectItem>( current, c => c.E() );
            // Example: with Limit 3 and two counted items, quantity 1 gives 3 < 3, which is false;
            // quantity 2 gives 3 < 4, which is true. A negative quantity lowers the total, so it
            // can only make a breach less likely.
            return Limit < existingCount + quantity;
        }

        /// <summary>
        /// Follows the upgrade chain from this definition and returns the level (BV) of the last
        /// definition reached. A definition with no usable upgrade returns its own level.
        /// GetNextUpgrade only returns a definition with a higher BV, so each step raises the level
        /// and the loop must end.
        /// </summary>
        public ushort A( ItemManager itemManager )
        {
            ushort lastLevel;
            var tileObjectDefinition = this;
            TileObjectDefinition nextDefinition;
            do
            {
                lastLevel = tileObjectDefinition.BV;
                nextDefinition = GetNextUpgrade( tileObjectDefinition, itemManager );
                tileObjectDefinition = nextDefinition;
            } while( null != nextDefinition );
            return lastLevel;
        }

        /// <summary>
        /// Looks at def's construct offers whose B() is a TileObjectDefinition and whose
        /// A(itemManager) passes, and keeps the candidate with the highest BV. On a tie the first
        /// one seen stays, because the comparison is strict. Example: def at level 2 with
        /// candidates at 3 and 5 returns the level-5 one; candidates at 1 and 2 give null, since
        /// the best must be above def's own level.
        /// </summary>
        private TileObjectDefinition GetNextUpgrade( TileObjectDefinition def, ItemManager itemManager )
        {
            var offers = def.A( Family.OfferConstruct );
            TileObjectDefinition tileObjectDefinition = null;
            foreach( var item in offers )
            {
                if( null != item.B() )
                {
                    var candidate = item.B() as TileObjectDefinition;
                    if( null != candidate && item.A( itemManager ) )
                    {
                        if( null == tileObjectDefinition || tileObjectDefinition.BV < candidate.BV )
                        {
                            tileObjectDefinition = candidate;
                        }
                    }
                }
            }
            if( null != tileObjectDefinition && tileObjectDefinition.BV > def.BV )
            {
                return tileObjectDefinition;
            }
            return null;
        }

        /// <summary>
        /// Filters the playfield's stock lazily. With includeChildren false, only items whose
        /// Definition is this match. With true, a TileObjectItem also matches when any non-null
        /// child from T() has F() equal to this, and the container itself is returned. Nothing is
        /// read until the caller enumerates the result, and Cast throws at that point if a matching
        /// entry is not a TileObjectItem.
        /// </summary>
        public IEnumerable<TileObjectItem> A( PlayfieldItem playfield, bool includeChildren )
        {
            if( null == playfield )
            {
                throw new ArgumentNullException( "playfield" );
            }
            var objects = ((RepositoryItem)playfield).EnumerateStock();
            if( !includeChildren )
            {
                return Enumerable.Cast<TileObjectItem>( ( Enumerable.Where<RootItem>( objects, IsOfThisDefinition ) ) );
            }
            return Enumerable.Cast<TileObjectItem>( ( Enumerable.Where<RootItem>( objects, IsOfThisDefinitionOrHoldsIt ) ) );
        }

        /// <summary>
        /// Returns the first stock item that matches the same way as A, or null. With
        /// includeChildren true and no direct or child match, it falls back to FindUpgradedItem.
        /// That returns an item whose definition is reached from this one through construct offers.
        /// </summary>
        public TileObjectItem a( PlayfieldItem playfield, bool includeChildren )
        {
            if( null == playfield )
            {
                throw new ArgumentNullException( "playfield" );
            }
            var objects = ((RepositoryItem)playfield).EnumerateStock();
            if( !includeChildren )
            {
                // The as cast turns a match that is not a TileObjectItem into null instead of
                // throwing.
                return ( Enumerable.FirstOrDefault<RootItem>( objects, MatchesThisDefinition ) ) as TileObjectItem;
            }
            var tileObjectItem = ( Enumerable.FirstOrDefault<RootItem>( objects, MatchesThisDefinitionOrHoldsIt ) ) as TileObjectItem;
            if( null != tileObjectItem )
            {
                return tileObjectItem;
            }
            return FindUpgradedItem( this, objects );
        }

        /// <summary>
        /// Searches depth-first through construct offers. For every OfferConstruct offer whose B()
        /// is def, each TileObjectDefinition in its c() is tried against the stock, both directly
        /// and through children. If nothing matches, the search recurses from that target. The
        /// first hit at any depth is returned, and null once all offers and targets are exhausted.
        /// </summary>
        private TileObjectItem FindUpgradedItem( TileObjectDefinition def, ICollection<RootItem> items )
        {
            // Offers come from the manager's full OfferConstruct list filtered by B(), not from
            // def's own offers as in GetNextUpgrade.
            var offers = Enumerable.Where<OfferDefinition>( Manager.Offers.GetByFamily( Family.OfferConstruct ), offer => offer.B() == def );
            foreach( var item in offers )
            {
                var targets = Enumerable.Where<RootDefinition>( item.c(), ObjectHelper.IsOf<TileObjectDefinition> );
                foreach( var targetDefinition in targets )
                {
                    var target = targetDefinition;
                    // Uses the same match rule as MatchesThisDefinitionOrHoldsIt, but compares
                    // against target instead of this. The lambda captures target, a per-iteration
                    // copy.
                    var tileObjectItem = ( Enumerable.FirstOrDefault<RootItem>( items, c => c.Definition == target || ( ObjectHelper.IsOf<TileObjectItem>( c ) && Enumerable.Any<TileObjectItem>( ( c as TileObjectItem ).T(), child => null != child && child.F() == target ) ) ) as TileObjectItem );
                    if( null != tileObjectItem )
                    {
                        return tileObjectItem;
                    }
                    tileObjectItem = FindUpgradedItem( target as TileObjectDefinition, items );
                    if( null != tileObjectItem )
                    {
                        return tileObjectItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Example: this definition at posX=5, posZ=5 with BS=2 and BT=2 covers X 4..5 and Z 5..6.
        /// An item at h()=6, i()=5 with width 1 covers only X 6, and 5 &lt;= 6-1 returns 1 at the
        /// first test, so there is no collision.
        /// </summary>
        private int CompareFootprints( TileObjectDefinition def, TileObjectItem other, int posX, int posZ )
        {
            // Orders this footprint against another item's. 0 means the two overlap on both axes,
            // and callers treat that as a collision. The X test uses the other item's definition
            // width and the Z test uses BT, so the Z axis compares by depth.
            if( posX <= other.h() - other.F().BS )
            {
                return 1;
            }
            if( posX - def.BS >= other.h() )
            {
                return -1;
            }
            if( posZ + def.BT <= other.i() )
            {
                return -1;
            }
            if( posZ >= other.i() + other.F().BT )
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Tests a placement. Any collision with stock items rejects it first; then the footprint
        /// must share at least one tile with a zone from PlayfieldZoneDefinition.A. The collision
        /// pass short-circuits, so zones are not read when something is in the way.
        /// </summary>
        public bool A( PlayfieldItem playfield, int posX, int posZ )
        {
            var items = Enumerable.OfType<TileObjectItem>( playfield.EnumerateStock() );
            if( !A( items, posX, posZ ) )
            {
                return false;
            }
            return B( playfield, posX, posZ );
        }

        /// <summary>
        /// Uses the stricter zone rule in b after the same collision pass. The footprint must lie
        /// inside the bounding box of the A zones and touch none of the zones from
        /// PlayfieldZoneDefinition.a.
        /// </summary>
        public bool a( PlayfieldItem playfield, int posX, int posZ )
        {
            var items = Enumerable.OfType<TileObjectItem>( playfield.EnumerateStock() );
            if( !A( items, posX, posZ ) )
            {
                return false;
            }
            return b( playfield, posX, posZ );
        }

        /// <summary>
        /// True when no item's footprint overlaps the given position, and true for an empty
        /// sequence. Items for which c.Equals(this) holds are skipped.
        /// </summary>
        public bool A( IEnumerable<TileObjectItem> items, int posX, int posZ )
        {
            return !Enumerable.Any<TileObjectItem>( items, c => !c.Equals( this ) && 0 == CompareFootprints( this, c, posX, posZ ) );
        }

        /// <summary>
        /// Returns the items that make A false. They are copied into an array, so the result stays
        /// the same if the stock changes later.
        /// </summary>
        public IEnumerable<TileObjectItem> a( IEnumerable<TileObjectItem> items, int posX, int posZ )
        {
            var source = Enumerable.Where<TileObjectItem>( items, c => CompareFootprints( this, c, posX, posZ ) == 0 && !c.Equals( this ) );
            return Enumerable.ToArray<TileObjectItem>( source );
        }

        /// <summary>
        /// Applies only the permissive zone rule (ensureFits true); collisions are not checked
        /// here.
        /// </summary>
        public bool B( PlayfieldItem playfield, int posX, int posZ )
        {
            return FitsInZones( PlayfieldZoneDefinition.A( ((EntityItemBase)playfield).Manager ), posX, posZ, true );
        }

        /// <summary>
        /// Returns false at once when the footprint leaves the bounding box, so the a zones are
        /// only read for positions inside it.
        /// </summary>
        public bool b( PlayfieldItem playfield, int posX, int posZ )
        {
            if( FitsInZones( PlayfieldZoneDefinition.A( ((EntityItemBase)playfield).Manager ), posX, posZ, false ) )
            {
                var zones = PlayfieldZoneDefinition.a( ((EntityItemBase)playfield).Manager );
                return !OverlapsZones( zones, posX, posZ );
            }
            return false;
        }

        /// <summary>
        /// With ensureFits true, returns true as soon as one zone shares a tile with the footprint,
        /// and false when there are no zones. The footprint's X span is posX-(BS-1) to posX and its
        /// Z span is posZ to posZ+(BT-1). With ensureFits false, all zones are merged into one
        /// bounding box and the whole footprint must lie inside it.
        /// </summary>
        private bool FitsInZones( IEnumerable<PlayfieldZoneDefinition> zones, int posX, int posZ, bool ensureFits )
        {
            if( ensureFits )
            {
                foreach( var playfieldZoneDefinition in zones )
                {
                    // Example: zone X 0..9, Z 0..9 and BS=3, BT=2 at posX=11, posZ=4. The tests
                    // give 11 >= 0, 9 <= 9, 4 <= 9 and 5 >= 0, so a footprint hanging two tiles
                    // past the zone still passes.
                    if( posX >= ( int )playfieldZoneDefinition.Points.A() && posX - (int)( BS - 1u ) <= ( int )playfieldZoneDefinition.Points.B() && posZ <= ( int )playfieldZoneDefinition.Points.b() && posZ + (int)( BT - 1u ) >= ( int )playfieldZoneDefinition.Points.a() )
                    {
                        return true;
                    }
                }
                return false;
            }
            // The bounds start inverted so that the first zone sets all four. Gaps between
            // separate zones still count as inside the box.
            var minX = ( int.MaxValue );
            var maxX = ( int.MinValue );
            var minZ = ( int.MaxValue );
            var maxZ = ( int.MinValue );
            foreach( var zoneDefinition in zones )
            {
                var zonePoints = zoneDefinition.Points;
                var zoneMinX = ( int )( zonePoints.A() );
                var zoneMaxX = ( int )( zonePoints.B() );
                var zoneMinZ = ( int )( zonePoints.a() );
                var zoneMaxZ = ( int )( zonePoints.b() );
                if( zoneMinX < minX )
                {
                    minX = zoneMinX;
                }
                if( zoneMaxX > maxX )
                {
                    maxX = zoneMaxX;
                }
                if( zoneMinZ < minZ )
                {
                    minZ = zoneMinZ;
                }
                if( zoneMaxZ > maxZ )
                {
                    maxZ = zoneMaxZ;
                }
            }
            // Example: zones X 0..9 and 10..19, both with Z 0..9, give a box X 0..19, Z 0..9.
            // BS=3, BT=2 at posX=19, posZ=8 covers X 17..19 and Z 8..9 and fits. At posZ=9 the
            // footprint reaches Z 10 and fails.
            return posX <= maxX && posX - ( int )( BS - 1u ) >= minX && posZ >= minZ && posZ + ( int )( BT - 1u ) <= maxZ;
        }

        /// <summary>
        /// True when any zone shares a tile with the footprint. The 0 == (cond ? 1 : 0) form just
        /// negates the four separation tests. Bounds are inclusive, so a zone whose edge tile
        /// equals the footprint's edge tile counts as overlapping.
        /// </summary>
        private bool OverlapsZones( IEnumerable<PlayfieldZoneDefinition> zones, int posX, int posZ )
        {
            return Enumerable.Any<PlayfieldZoneDefinition>( zones, c => 0 == ( ( ( int )( c.Points.B() ) < posX - ( int )( BS - 1u ) || ( int )( c.Points.A() ) > posX || ( int )( c.Points.a() ) > posZ + ( int )( BT - 1u ) || ( int )( c.Points.b() ) < posZ ) ? 1 : 0 ) );
        }

        /// <summary>
        /// Overrides the base to report TileObjectItem as the item type paired with this
        /// definition.
        /// </summary>
        public override Type A()
        {
            return typeof( TileObjectItem );
        }

        /// <summary>
        /// Read-only aliases over the serialized members. Every width, X or size-X name reads BS,
        /// and every length, Y or Z name reads BT, matching the axes used by the footprint checks.
        /// Bs has no alias here.
        /// </summary>
        public ushort Level { get { return BV; } }
        public uint TileWidth { get { return BS; } }
        public uint TileLength { get { return BT; } }
        public uint Xrange { get { return BS; } }
        public uint Yrange { get { return BT; } }
        public string TileObjectAssetId { get { return Asset; } }
        public IEnumerable<TileObjectItem> Evaluate( PlayfieldItem playfield, bool includeChildren ) { return A( playfield, includeChildren ); }
        public uint SizeX { get { return BS; } }
        public uint SizeZ { get { return BT; } }
        public int QuantityLimit { get { return Limit; } }
        /// <summary>
        /// Both timing aliases read Bt, so the buy time and the upgrade time cannot differ for one
        /// definition. ActionDuration reads BX.
        /// </summary>
        public float BuyDuration { get { return Bt; } }
        public float UpgradeTime { get { return Bt; } }
        public float ActionDuration { get { return BX; } }
        /// <summary>
        /// PlaceRewards is the list built from BU (tag 7), and RemoveRewards is the one built from
        /// Bw (tag 63).
        /// </summary>
        public ICollection<RewardDefinition> PlaceRewards { get { return D(); } }
        public ICollection<RewardDefinition> RemoveRewards { get { return h(); } }
        public IEnumerable<RewardDefinition> PurchaseRewards { get { return GetBuyRewards(); } }
        public IEnumerable<RewardDefinition> SellRewards { get { return GetActionRewards(); } }
        /// <summary>
        /// Filters the manager's OfferShop family on each call. The sequences built from it are
        /// deferred, so they reflect the offers present when enumerated, and they need Manager to
        /// be set.
        /// </summary>
        private IEnumerable<OfferDefinition> ShopOffers() { return Manager.Offers.GetByFamily( Family.OfferShop ).Where( offer => offer.B() == this ); }
        /// <summary>
        /// Each getter flattens G() (rewards) or d() (charges) of the selected offers; the result
        /// selector just passes the inner element through.
        /// </summary>
        public IEnumerable<RewardDefinition> GetBuyRewards() { return ShopOffers().SelectMany( offer => offer.G(), ( offer, reward ) => reward ); }
        public IEnumerable<ChargeDefinition> GetBuyCosts() { return ShopOffers().SelectMany( offer => offer.d(), ( offer, charge ) => charge ); }
        /// <summary>
        /// The destruct and construct variants go through the inherited A(Family) instead of
        /// filtering the manager's offer list here.
        /// </summary>
        public IEnumerable<RewardDefinition> GetActionRewards() { return A( Family.OfferDestruct ).SelectMany( offer => offer.G(), ( offer, reward ) => reward ); }
        public IEnumerable<ChargeDefinition> GetActionCosts() { return A( Family.OfferDestruct ).SelectMany( offer => offer.d(), ( offer, charge ) => charge ); }
        public IEnumerable<RewardDefinition> GetEntryRewards() { return A( Family.OfferConstruct ).SelectMany( offer => offer.G(), ( offer, reward ) => reward ); }
        public IEnumerable<ChargeDefinition> GetCosts() { return A( Family.OfferConstruct ).SelectMany( offer => offer.d(), ( offer, charge ) => charge ); }
        public virtual float HarvestDuration { get { return 0f; } }
        public virtual float CooldownDuration { get { return 0f; } }
        // No condition field exists: the plainest reading is that an object's condition runs out over its destruct time.
        public float MaxCondition { get { return BX; } }
        public ICollection<RewardDefinition> Rewards { get { return f(); } }
        public ICollection<RewardDefinition> DropRewards { get { return g(); } }
        public ICollection<RewardDefinition> ObjectRewards { get { return E(); } }
        public ICollection<RewardDefinition> TimingBonusRewards { get { return j(); } }
        // Experience is a meter resource: the meters that finishing its construction yields.
        public long PoopExperienceValue { get { return f().Where( reward => Family.ResourceMeters == reward.GetDefinition().Family ).Sum( reward => reward.GainAmount ); } }
        /// <summary>
        /// Example: in state Constructing with Bx set, Bx is returned. If Bx is empty or null, or
        /// the state is anything else, Asset is returned.
        /// </summary>
        public string GetEnoughImage( TileObjectViewState state ) { return TileObjectViewState.Constructing == state && !string.IsNullOrEmpty( Bx ) ? Bx : Asset; }

        /// <summary>
        /// Returns the manager's tile-object group, or null while no Manager is attached.
        /// </summary>
        public TileObjectDefinitionGroup a()
        {
            if( Manager != null )
            {
                return Manager.TileObjects;
            }
            return null;
        }

        /// <summary>
        /// Registers this definition. A null manager is ignored. Otherwise a(defMana) runs first,
        /// then the definition is added to the tile-object group and to defMana.Roots. a() returns
        /// null while Manager is unset, which would make a().A(this) throw.
        /// </summary>
        internal override void A( DefinitionManager defMana )
        {
            if( null != defMana )
            {
                a( defMana );
                a().A( this );
                defMana.Roots.A( this );
            }
        }

        /// <summary>
        /// Serialized X width of the footprint, in tiles.
        /// </summary>
        [Property( PropertyName = "P3" )]
        [DefaultValue( 1 )]
        [ProtoMember( 3 )]
        public uint BS
        {
            get
            {
                return internalDimensionTileWidth;
            }
            internal set
            {
                internalDimensionTileWidth = value;
            }
        }

        /// <summary>
        /// Height in tiles. The footprint and zone checks here use only BS and BT.
        /// </summary>
        [ProtoMember( 4 )]
        [DefaultValue( 1 )]
        [Property( PropertyName = "P4" )]
        public uint Bs
        {
            get
            {
                return internalDimensionTileHeight;
            }
            internal set
            {
                internalDimensionTileHeight = value;
            }
        }

        /// <summary>
        /// Depth in tiles, used as the Z extent: the footprint spans posZ to posZ+BT-1.
        /// </summary>
        [ProtoMember( 5 )]
        [DefaultValue( 1 )]
        [Property( PropertyName = "P5" )]
        public uint BT
        {
            get
            {
                return internalDimensionTileDepth;
            }
            internal set
            {
                internalDimensionTileDepth = value;
            }
        }

        /// <summary>
        /// Construct duration. Its DefaultValue of 0 matches the field's zero start, so an
        /// unwritten value reads back as 0.
        /// </summary>
        [ProtoMember( 6 )]
        [DefaultValue( 0f )]
        [Property( PropertyName = "P6" )]
        public float Bt
        {
            get
            {
                return internalConstructTimeDuration;
            }
            internal set
            {
                internalConstructTimeDuration = value;
            }
        }

        /// <summary>
        /// Builds the list lazily with double-checked locking. The unlocked null test keeps later
        /// calls lock-free, and the second test inside the lock stops two threads from both
        /// building it. Ids are resolved through Manager.Rewards.A; ids that resolve to null are
        /// dropped and duplicates are kept. Example: ids [4, 9, 4] with 9 unknown give two entries.
        /// A null or empty BU gives an empty list without touching Manager.
        /// </summary>
        public ICollection<RewardDefinition> D()
        {
            if( null == internalConstructStartRewardsList )
            {
                lock( SyncRoot )
                {
                    if( null == internalConstructStartRewardsList )
                    {
                        var idCount = null == BU ? 0 : BU.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( BU[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        // The cache is assigned once and never cleared here, so ids set after the
                        // first call are not picked up.
                        internalConstructStartRewardsList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalConstructStartRewardsList;
        }

        /// <summary>
        /// Raw construct-start reward ids, read by D. The getter is private, so other code goes
        /// through the resolved list.
        /// </summary>
        [ProtoMember( 7 )]
        [Property( PropertyName = "P7" )]
        internal uint[] BU
        {
            private get
            {
                return constructStartRewardIds;
            }
            set
            {
                constructStartRewardIds = value;
            }
        }

        /// <summary>
        /// Uses the same lazy, locked build as D, over the ids in Bu (tag 8). Exposed as
        /// ObjectRewards.
        /// </summary>
        public ICollection<RewardDefinition> E()
        {
            if( null == internalInventoryPendingRewardsList )
            {
                lock( SyncRoot )
                {
                    if( null == internalInventoryPendingRewardsList )
                    {
                        var idCount = null == Bu ? 0 : Bu.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( Bu[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        internalInventoryPendingRewardsList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalInventoryPendingRewardsList;
        }

        [Property( PropertyName = "P8" )]
        [ProtoMember( 8 )]
        internal uint[] Bu
        {
            private get
            {
                return inventoryPendingRewardIds;
            }
            set
            {
                inventoryPendingRewardIds = value;
            }
        }

        [Property( PropertyName = "P9" )]
        [DefaultValue( 1 )]
        [ProtoMember( 9 )]
        public ushort BV
        {
            get
            {
                return internalBuildingLevel;
            }
            internal set
            {
                internalBuildingLevel = value;
            }
        }

        /// <summary>
        /// Uses the same build as D, over Bv (tag 53). This list also feeds Rewards and the meter
        /// sum in PoopExperienceValue.
        /// </summary>
        public ICollection<RewardDefinition> f()
        {
            if( null == internalConstructFinishRewardsList )
            {
                lock( SyncRoot )
                {
                    if( null == internalConstructFinishRewardsList )
                    {
                        var idCount = null == Bv ? 0 : Bv.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( Bv[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        internalConstructFinishRewardsList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalConstructFinishRewardsList;
        }

        [Property( PropertyName = "P53" )]
        [ProtoMember( 53 )]
        internal uint[] Bv
        {
            private get
            {
                return constructFinishRewardIds;
            }
            set
            {
                constructFinishRewardIds = value;
            }
        }

        /// <summary>
        /// Uses the same build as D, over BW (tag 62). Exposed as DropRewards.
        /// </summary>
        public ICollection<RewardDefinition> g()
        {
            if( null == internalDestructStartRewardsList )
            {
                lock( SyncRoot )
                {
                    if( null == internalDestructStartRewardsList )
                    {
                        var idCount = null == BW ? 0 : BW.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( BW[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        internalDestructStartRewardsList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalDestructStartRewardsList;
        }

        [Property( PropertyName = "P62" )]
        [ProtoMember( 62 )]
        internal uint[] BW
        {
            private get
            {
                return destructStartRewardIds;
            }
            set
            {
                destructStartRewardIds = value;
            }
        }

        /// <summary>
        /// Uses the same build as D, over Bw (tag 63). Exposed as RemoveRewards.
        /// </summary>
        public ICollection<RewardDefinition> h()
        {
            if( null == internalDestructFinishRewardsList )
            {
                lock( SyncRoot )
                {
                    if( null == internalDestructFinishRewardsList )
                    {
                        var idCount = null == Bw ? 0 : Bw.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( Bw[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        internalDestructFinishRewardsList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalDestructFinishRewardsList;
        }

        [Property( PropertyName = "P63" )]
        [ProtoMember( 63 )]
        internal uint[] Bw
        {
            private get
            {
                return destructFinishRewardIds;
            }
            set
            {
                destructFinishRewardIds = value;
            }
        }

        /// <summary>
        /// Destruct duration. Its default of 1f, unlike the zero construct default, is what
        /// ActionDuration and MaxCondition report when no value was stored.
        /// </summary>
        [ProtoMember( 74 )]
        [Property( PropertyName = "P74" )]
        [DefaultValue( 1f )]
        public float BX
        {
            get
            {
                return internalDestructTimeDuration;
            }
            internal set
            {
                internalDestructTimeDuration = value;
            }
        }

        /// <summary>
        /// Optional asset for the constructing view. GetEnoughImage falls back to Asset when this
        /// is empty.
        /// </summary>
        [ProtoMember( 83 )]
        [Property( PropertyName = "P83" )]
        [DefaultValue( "" )]
        public string Bx
        {
            get
            {
                return internalConstructAsset;
            }
            internal set
            {
                internalConstructAsset = value;
            }
        }

        /// <summary>
        /// Uses the same build as D, over BY (tag 146). Exposed as TimingBonusRewards.
        /// </summary>
        public ICollection<RewardDefinition> j()
        {
            if( null == internalConstructFinishRewardLoansList )
            {
                lock( SyncRoot )
                {
                    if( null == internalConstructFinishRewardLoansList )
                    {
                        var idCount = null == BY ? 0 : BY.Length;
                        var list = new List<RewardDefinition>( idCount );
                        for( var i = 0; i < idCount; i++ )
                        {
                            var rewardDefinition = Manager.Rewards.A( BY[ i ] );
                            if( null != rewardDefinition )
                            {
                                list.Add( rewardDefinition );
                            }
                        }
                        internalConstructFinishRewardLoansList = new ReadOnlyList<RewardDefinition>( list );
                    }
                }
            }
            return internalConstructFinishRewardLoansList;
        }

        [Property( PropertyName = "P146" )]
        [ProtoMember( 146 )]
        internal uint[] BY
        {
            private get
            {
                return constructFinishRewardLoanIds;
            }
            set
            {
                constructFinishRewardLoanIds = value;
            }
        }

        /// <summary>
        /// These predicates are passed as method groups to the lookups in A and a.
        /// IsOfThisDefinition and MatchesThisDefinition apply the same test.
        /// </summary>
        private bool IsOfThisDefinition( RootItem item )
        {
            return item.Definition == this;
        }

        /// <summary>
        /// Matches an item by its own definition or, for a TileObjectItem, by any child from T().
        /// When a child matches, the container is what the lookup yields.
        /// </summary>
        private bool IsOfThisDefinitionOrHoldsIt( RootItem item )
        {
            return item.Definition == this || ( ObjectHelper.IsOf<TileObjectItem>( item ) && Enumerable.Any<TileObjectItem>( ( item as TileObjectItem ).T(), IsChildOfThisDefinition ) );
        }

        private bool MatchesThisDefinition( RootItem item )
        {
            return item.Definition == this;
        }

        private bool MatchesThisDefinitionOrHoldsIt( RootItem item )
        {
            return item.Definition == this || ( ObjectHelper.IsOf<TileObjectItem>( item ) && Enumerable.Any<TileObjectItem>( ( item as TileObjectItem ).T(), ChildMatchesThisDefinition ) );
        }

        /// <summary>
        /// Null children from T() are skipped rather than dereferenced. ChildMatchesThisDefinition
        /// applies the same test.
        /// </summary>
        private bool IsChildOfThisDefinition( TileObjectItem item )
        {
            return null != item && item.F() == this;
        }

        private bool ChildMatchesThisDefinition( TileObjectItem item )
        {
            return null != item && item.F() == this;
        }
    }
}
