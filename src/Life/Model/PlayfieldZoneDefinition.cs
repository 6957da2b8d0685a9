using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

using Common.Collection;
using Common.Linq;
using Common.Serialization;

using Life.Model.Data;
using Common.Math;
using Common.Utility;

namespace Life.Model
{
    /// <summary>
    /// Definition of playfield zones.
    /// </summary>
    [ProtoContract]
    public sealed class PlayfieldZoneDefinition : RootDefinition
    {
        #region Internals
        /// <summary>
        /// Guards the one-time parse of the path data, so concurrent first reads of Points build
        /// the bounds only once.
        /// </summary>
        private readonly Object svgParserSyncRoot = new Object();
        private string internalSvgPathData = String.Empty;
        private ZonePoints points = null;
        #endregion

        #region Construction
        internal PlayfieldZoneDefinition()
        {
        }
        #endregion

        #region Methods

        public ZonePoints a() { return Points; }

        /// <summary>
        /// Bounding box of the zone outline, parsed from SvgPathData on first read and then cached
        /// for the life of the definition.
        /// </summary>
        public ZonePoints Points
        {
            get
            {
                // Double-checked lazy init: the outer test skips the lock once the box exists, and
                // the inner test stops a thread that waited on the lock from parsing again.
                if (null == this.points)
                {
                    lock (this.svgParserSyncRoot)
                    {
                        if (null == this.points)
                        {
                            this.ParserSVG();
                        }
                    }
                }

                return this.points;
            }
        }

        /// <summary>
        /// Tests the point against the axis-aligned bounding box of the outline, not the outline
        /// itself. A point inside the box but outside a non-rectangular outline still counts as
        /// inside.
        /// </summary>
        public bool IsInsideZone(int x, int z)
        {

            // Both edges are inclusive. With X1 = 10 and X2 = 20, x = 10 and x = 20 both pass, and
            // x = 21 fails.
            if (x >= this.Points.X1 && x <= this.Points.X2 && z >= this.Points.Z1 && z <= this.Points.Z2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Folds every parsed point into min and max on X and Z, and ignores Y.
        /// </summary>
        private void ParserSVG()
        {
            ICollection<Vector3F> vector3fs = PlayfieldDefinition.A(SvgHelper.ToSvgPathElements(this.SvgPathData));
            // The minimum starts at float.MaxValue and the maximum at float.MinValue, so the first
            // point sets all four bounds. Points (3, 7) and (9, 2) give X 3..9 and Z 2..7.
            float minx = float.MaxValue;
            float maxx = float.MinValue;

            float minz = float.MaxValue;
            float maxz = float.MinValue;

            // If the path yields no points, the bounds stay at their starting values. X1 is then
            // larger than X2, so IsInsideZone returns false for every point.
            foreach (Vector3F vector3f in vector3fs)
            {
                if (vector3f.X < minx)
                {
                    minx = vector3f.X;
                }

                if (vector3f.X > maxx)
                {
                    maxx = vector3f.X;
                }

                if (vector3f.Z < minz)
                {
                    minz = vector3f.Z;
                }

                if (vector3f.Z > maxz)
                {
                    maxz = vector3f.Z;
                }
            }
            // The box is stored only after the loop ends, so the unlocked outer check in Points
            // never sees a half-built box.
            this.points = new ZonePoints(minx, minz, maxx, maxz);
        }

        /// <summary>
        /// Gets the enumeration of all playfield zone definitions by enumerating the given <see cref="ItemManager"/> for all instances
        /// of <see cref="PlayfieldZoneItem"/> and returning their assigned definitions respectively.
        /// </summary>
        /// <param name="itemManager">The item manager to enumerate the playfield zone items from.</param>
        /// <returns>The enumeration of all playfield zone definitions of all playfield zone items in the specified
        /// <see cref="ItemManager"/> (or an empty enumeration when there are no instances of <see cref="PlayfieldZoneItem"/>
        /// in the item manager).</returns>
        public static IEnumerable<PlayfieldZoneDefinition> A(ItemManager itemManager)
        {
            PlayfieldZoneItemGroup playfieldZoneItemGroup = itemManager.h();
            // The query is lazy. Each enumeration reads the group again, and an item with no
            // definition yields null.
            return playfieldZoneItemGroup.Select(playfieldZoneItem => playfieldZoneItem.CastedDefinition);
        }

        /// <summary>
        /// Gets the enumeration of all playfield zone definitions that don't have instances in the supplied <see cref="ItemManager"/>.
        /// </summary>
        /// <param name="itemManager">The item manager to check all playfield zones against.</param>
        /// <returns>The enumeration of all playfield zone definitions that have no instance in <paramref name="itemManager"/> (or an
        /// empty enumeration query if there are none of those).</returns>
        public static IEnumerable<PlayfieldZoneDefinition> a(ItemManager itemManager)
        {
            // The owned definitions are copied into a hash set once, so each check in the filter
            // below is a set lookup rather than a new scan of the items.
            EnhancedHashSet<PlayfieldZoneDefinition> owningZonesDefinitions = new EnhancedHashSet<PlayfieldZoneDefinition>(PlayfieldZoneDefinition.A(itemManager));

            // The set is captured when this method is called, but the Where runs only when the
            // result is enumerated, against PlayfieldZones as they are then.
            return itemManager.Definitions.PlayfieldZones.Entries.Where(playfieldZoneDef => !owningZonesDefinitions.Contains(playfieldZoneDef));
        }

        #endregion

        #region RootDefinition
        /// <summary>
        /// Gets the run-time type of the abstracted <see cref="RootItem"/> for this <see cref="RootDefinition"/>.
        /// </summary>
        /// <returns>The run-time type of the associated <see cref="RootItem"/> instances.</returns>
        public override Type A() { return typeof(PlayfieldZoneItem); }

        /// <summary>
        /// Gets the group that contains all playfield zones.
        /// </summary>
        /// <returns>The associated <see cref="PlayfieldZoneDefinitionGroup"/> instance, or null if the current instance is not
        /// bound to any <see cref="DefinitionManager"/> yet.</returns>
        public PlayfieldZoneDefinitionGroup GetPlayfieldZoneDefinitionGroup()
        {
            return (null == this.Manager) ? null : this.Manager.PlayfieldZones;
        }

        /// <summary>
        /// When overridden, associates this <see cref="EntityDefinitionBase"/> instance with the specified <see cref="DefinitionManager"/>
        /// implementing its abstracted methods.
        /// </summary>
        /// <param name="definitionManager">The <see cref="DefinitionManager"/> this entity definition belongs to.</param>
        internal override void A(DefinitionManager definitionManager)
        {
            // A null manager leaves the definition unregistered and does nothing.
            if (null != definitionManager)
            {
                // implement abstract EntityDefinition (gets called when adding EntityDefinition to DefinitionManager)
                base.a(definitionManager);

                // call implementations of RootDefinition
                this.GetPlayfieldZoneDefinitionGroup().Add(this);
                // The definition is added to both its own zone group and the shared Roots group,
                // so lookups by either route find it.
                definitionManager.Roots.Add(this);
            }
        }
        #endregion

        #region definition @ PropertyContainer
        /// <summary>
        /// Gets the upper left point of zone in X axe.
        /// </summary>
        [Property(PropertyName = "P21"),
        DefaultValue(0),
        ProtoMember(21)]
        public int ZoneStartX
        {
            get { return this.internalZoneStartX; }
            internal set { this.internalZoneStartX = value; }
        }
        private int internalZoneStartX;


        /// <summary>
        /// Gets the upper left Z-axis point of this, as defined in the design file.
        /// </summary>
        [Property(PropertyName = "P22"),
        DefaultValue(0),
        ProtoMember(22)]
        public int ZoneStartZ
        {
            get { return this.internalZoneStartZ; }
            internal set { this.internalZoneStartZ = value; }
        }
        private int internalZoneStartZ;


        /// <summary>
        /// Gets the lower right X-axis point of this, as defined in the design file.
        /// </summary>
        [Property(PropertyName = "P23"),
        DefaultValue(0),
        ProtoMember(23)]
        public int ZoneEndX
        {
            get { return this.internalZoneEndX; }
            internal set { this.internalZoneEndX = value; }
        }
        private int internalZoneEndX;


        /// <summary>
        /// Gets the lower right Z-axis point of this, as defined in the design file.
        /// </summary>
        [Property(PropertyName = "P24"),
        DefaultValue(0),
        ProtoMember(24)]
        public int ZoneEndZ
        {
            get { return this.internalZoneEndZ; }
            internal set { this.internalZoneEndZ = value; }
        }
        private int internalZoneEndZ;


        /// <summary>
        /// Gets the svg path data that it is on this, as defined in the design file.
        /// </summary>
        [Property(PropertyName = "P145"),
        DefaultValue(""),
        ProtoMember(145)]
        public string SvgPathData
        {
            get { return this.internalSvgPathData; }
            internal set { this.internalSvgPathData = value; }
        }

        /// <summary>
        /// Gets the collection of rewards that can be unlocked once this zone has been unlocked.
        /// </summary>
        public ICollection<RewardDefinition> UnlockRewards
        {
            get
            {
                // Built once under SyncRoot with the same double-checked pattern as Points.
                // Changes made to rewardDefinitionIds after the first read are not picked up.
                if (null == this.internalUnlockRewardsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalUnlockRewardsList)
                        {
                            // A null id array gives an empty list, not null.
                            int idsCount = (null == this.rewardDefinitionIds) ? 0 : this.rewardDefinitionIds.Length;
                            List<RewardDefinition> rewards = new List<RewardDefinition>(idsCount);
                            for (int i = 0; i < idsCount; i++)
                            {
                                RewardDefinition rewardDefinition = this.GetEntityDefinitionGroup().Rewards.Get(this.rewardDefinitionIds[i]);
                                // Ids that do not resolve to a reward are dropped silently, so the
                                // list can be shorter than the id array.
                                if (null != rewardDefinition)
                                {
                                    rewards.Add(rewardDefinition);
                                }
                            }

                            // The list is wrapped read-only, so callers cannot change the cached
                            // collection.
                            this.internalUnlockRewardsList = new ReadOnlyList<RewardDefinition>(rewards);
                        }
                    }
                }

                return this.internalUnlockRewardsList;
            }
        }
        private ICollection<RewardDefinition> internalUnlockRewardsList = null;

        /// <summary>
        /// Envelope of <see cref="RewardDefinition"/> identities representing the rewards that can be unlocked once this zone has been unlocked.
        /// </summary>
        [Property(PropertyName = "P159"),
        ProtoMember(159)]
        internal uint[] rewardDefinitionIds
        {
            private get { return this.internalRewardDefinitionIds; }
            set { this.internalRewardDefinitionIds = value; }
        }
        private uint[] internalRewardDefinitionIds;
        #endregion
        #region Internal children

        /// <summary>
        /// Bounding box in the X/Z plane. X1 and Z1 are the minimums, X2 and Z2 the maximums.
        /// </summary>
        public class ZonePoints
        {
            internal ZonePoints(float minX, float minZ, float maxX, float maxZ)
            {
                X1 = minX;
                Z1 = minZ;
                X2 = maxX;
                Z2 = maxZ;
            }

            public float X1 { get; private set; }

            public float Z1 { get; private set; }

            public float X2 { get; private set; }

            public float Z2 { get; private set; }

            public float A() { return X1; }

            public float B() { return X2; }

            public float a() { return Z1; }

            public float b() { return Z2; }
        }
        #endregion
    }
}
