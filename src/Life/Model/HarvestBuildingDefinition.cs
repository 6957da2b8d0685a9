namespace Life.Model {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using Common.Collection;
    using Common.Serialization;
    using global::ProtoBuf;
    using Life.Model.Data;
    
    
    /// <summary>
    /// Defines a harvest building.
    /// </summary>
    [ProtoContract()]
    public sealed class HarvestBuildingDefinition : TileObjectDefinition {
        
        // Harvest building item rewards
        private ICollection<RewardDefinition> internalProduceRewardsList;
        /// <summary>
        /// Raw identifiers from ProtoMember 58. B() resolves them once and caches the result, so
        /// later changes here are not reflected in it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalProduceRewardIdentifiers;
        
        // Produce time duration in seconds
        private float internalProduceTimeDuration = 1;
        
        // Rewards granted when the repair state is entered
        private ICollection<RewardDefinition> internalRepairStartRewardsList;
        /// <summary>
        /// Raw identifiers from ProtoMember 70, resolved once by c() and cached in the same way.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalRepairStartRewardIdentifiers;
        
        // Repair time duration in seconds
        private float internalRepairTimeDuration;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="HarvestBuildingDefinition"/> class.
        /// </summary>
        internal HarvestBuildingDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(HarvestBuildingItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public HarvestBuildingDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == ((EntityDefinitionBase)this).Manager) ? (null) : (((EntityDefinitionBase)this).Manager.HarvestBuildings));
        }
        
        /// <summary>
        /// Adds this definition to its definition group and resolves cross-references.
        /// </summary>
        internal override void A(DefinitionManager definitionManager) {
            // Check parameter
            if ((null != definitionManager)) {
                // Add definition
                base.a(definitionManager);
                // a() must be non-null here: it returns null when B() is null, and this call then
                // throws. Harvest, idle and street definitions are also added through g(), so they
                // are registered in three places rather than two. A null manager makes the whole
                // method a no-op.
                this.a().A(this);
                
                // Add definition group
                definitionManager.TileObjects.A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
        
        /// <summary>
        /// Gets the reward definitions to produce.
        /// </summary>
        public ICollection<RewardDefinition> B() {
            // Check field
            if ((null == this.internalProduceRewardsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                // Taken before try, so finally only releases a lock that is actually held.
                System.Threading.Monitor.Enter(syncRoot);
                // Checked again under the lock so only the first thread builds the list; a thread
                // that waited finds it already set.
                try {
                    // Check field
                    if ((null == this.internalProduceRewardsList)) {
                        // Get array
                        uint[] array = this.Cm;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        List<RewardDefinition> rewardList = new List<RewardDefinition>(length);
                        // Identifiers are resolved in order and unmatched ones are skipped: for
                        // [5, 9, 7] with 9 unknown, the list holds two rewards. A null array gives
                        // an empty list, never null.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            RewardDefinition definition = ((EntityDefinitionBase)this).Manager.Rewards.A(array[i]);
                            // A repeated identifier adds its match again; the list is not
                            // deduplicated.
                            if ((null != definition)) {
                                rewardList.Add(definition);
                            }
                        }
                        // Set only after the loop, so if a lookup throws, the field stays null and
                        // the next call rebuilds.
                        this.internalProduceRewardsList = new ReadOnlyList<RewardDefinition>(rewardList);
                    }
                }
                finally {
                    // Released in finally so a throw during lookup does not leave SyncRoot held.
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalProduceRewardsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the reward definitions to produce.
        /// </summary>
        [ProtoMember(58)]
        [Property(PropertyName="P58")]
        internal uint[] Cm {
            private get {
                return this.internalProduceRewardIdentifiers;
            }
            // Assigned by deserialization. Must be set before the first B() call to take effect,
            // since the resolved list is cached.
            set {
                this.internalProduceRewardIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets the produce time duration in seconds (default value = <value>1.00</value>).
        /// </summary>
        [ProtoMember(59)]
        [Property(PropertyName="P59")]
        [DefaultValue(1F)]
        public float CN {
            // Must stay equal to DefaultValue(1F). protobuf-net omits a value equal to the default
            // on write and leaves the initializer in place on read, so with an initializer of 0 a
            // stored 1 would come back as 0.
            get {
                return this.internalProduceTimeDuration;
            }
            internal set {
                this.internalProduceTimeDuration = value;
            }
        }

        public override float HarvestDuration { get { return this.CN; } }

        public override float CooldownDuration { get { return this.CO; } }

        public float HavestableDuration { get { return this.CN; } }

        public Family Category { get { return this.Family; } }

        public float GatherDuration { get { return this.CN; } }

        public float RunoutDuration { get { return this.CO; } }

        public IList<OfferDefinition> CollectOfferDefinitions(Family family) { return this.A(family); }

        public ICollection<RewardDefinition> HarvestRewards { get { return this.B(); } }
        
        /// <summary>
        /// Gets a read-only list of rewards which get rewarded when repair state is entered.
        /// </summary>
        public ICollection<RewardDefinition> c() {
            // Check field
            if ((null == this.internalRepairStartRewardsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                try {
                    // Check field
                    if ((null == this.internalRepairStartRewardsList)) {
                        // Get array
                        uint[] array = this.Cn;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        List<RewardDefinition> rewardList = new List<RewardDefinition>(length);
                        // Resolved the same way as in B(): a null array gives an empty list and
                        // unknown identifiers are skipped.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            RewardDefinition definition = ((EntityDefinitionBase)this).Manager.Rewards.A(array[i]);
                            if ((null != definition)) {
                                rewardList.Add(definition);
                            }
                        }
                        this.internalRepairStartRewardsList = new ReadOnlyList<RewardDefinition>(rewardList);
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalRepairStartRewardsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the rewards which get rewarded when repair state is entered.
        /// </summary>
        [ProtoMember(70)]
        [Property(PropertyName="P70")]
        internal uint[] Cn {
            private get {
                return this.internalRepairStartRewardIdentifiers;
            }
            // Must be set before the first c() call; the resolved list is cached.
            set {
                this.internalRepairStartRewardIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets the repair time duration in seconds.
        /// </summary>
        [ProtoMember(73)]
        [Property(PropertyName="P73")]
        [DefaultValue(0F)]
        public float CO {
            // The field has no initializer, so it starts at 0, matching DefaultValue(0F). Keep the
            // two equal for the same reason as CN.
            get {
                return this.internalRepairTimeDuration;
            }
            internal set {
                this.internalRepairTimeDuration = value;
            }
        }
    }
}
