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
    /// Defines an offer.
    /// </summary>
    [ProtoContract()]
    public sealed class OfferDefinition : RootDefinition {
        
        // Defines the definition this definition offers
        private RootDefinition internalOfferedDefinition;
        /// <summary>
        /// Raw identifier from ProtoMember 12; 0 means no offered definition.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint internalOfferedDefinitionIdentifier;
        
        // Defines the amount of the offering
        private uint internalOfferedAmount = 1;
        
        // Defines the definitions which are allowed to have this offer
        private ICollection<RootDefinition> internalOfferOwnerDefinitionsList;
        /// <summary>
        /// Raw owner identifiers from ProtoMember 14, resolved once by c() and then cached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalOfferOwnerDefinitionIdentifiers;
        
        // Defines the charges this offer will have
        private ICollection<ChargeDefinition> internalOfferChargeDefinitionsList;
        /// <summary>
        /// Raw charge identifiers from ProtoMember 16, resolved once by d() and then cached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalOfferChargeDefinitionIdentifiers;
        
        // Defines the categories this offer will have
        private ICollection<CategoryDefinition> internalOfferCategoryDefinitionsList;
        /// <summary>
        /// Raw category identifiers from ProtoMember 46, resolved once by e() and then cached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalOfferCategoryDefinitionIdentifiers;
        
        // Identifier of a corresponding payment definition
        private string internalPaymentIdentifier = string.Empty;
        
        // Defines the rewards which will be rewarded by the offer
        private ICollection<RewardDefinition> internalOfferExecutedRewardsList;
        /// <summary>
        /// Raw reward identifiers from ProtoMember 147, resolved once by G() and then cached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalOfferExecutedRewardIdentifiers;
        
        // Defines the rewards which will be rewarded upfront by the offer
        private ICollection<RewardDefinition> internalOfferExecutedUpfrontRewardsList;
        /// <summary>
        /// Raw upfront reward identifiers from ProtoMember 225, resolved once by H(). They are kept
        /// apart from the identifiers behind G().
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalOfferExecutedUpfrontRewardIdentifiers;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OfferDefinition"/> class.
        /// </summary>
        internal OfferDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(OfferItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public OfferDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == ((EntityDefinitionBase)this).Manager) ? (null) : (((EntityDefinitionBase)this).Manager.Offers));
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
                // throws. A null manager skips registration entirely.
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
        
        /// <summary>
        /// Gets the definition which is offered.
        /// </summary>
        public RootDefinition B() {
            // Check field
            if (((0 < this.Bz) 
                        && (null == this.internalOfferedDefinition))) {
                // Looked up only for a non-zero identifier and only while nothing is cached.
                // Identifier 0 always yields null. A lookup that returns null is retried on every
                // call, because the field stays null. Once a definition is cached, a later change
                // to Bz is ignored.
                this.internalOfferedDefinition = ((EntityDefinitionBase)this).Manager.Roots.A(this.Bz);
            }
            // Return definition
            return this.internalOfferedDefinition;
        }

        public RootDefinition Spec { get { return this.B(); } }

        public RootDefinition RootDefinition { get { return this.B(); } }

        public RootDefinition Offered { get { return this.B(); } }

        public RootDefinition ReferencedItem { get { return this.B(); } }

        public RootDefinition AsCachedObject { get { return this.B(); } }

        public ICollection<RewardDefinition> Rewards { get { return this.G(); } }

        public RootDefinition GetRootDefinition() { return this.B(); }

        public ICollection<RootDefinition> Roots() { return this.c(); }

        public uint LotCountToBuy { get { return this.bA; } }

        public int LevelCap { get { return this.Limit; } }

        public ICollection<CategoryDefinition> GetCategories() { return this.e(); }

        public bool MatchesItem(ItemManager itemManager) { return this.A(itemManager); }
        
        /// <summary>
        /// Gets the identifier of the definition which is offered (default value = <value>0</value>).
        /// </summary>
        [ProtoMember(12)]
        [Property(PropertyName="P12")]
        [DefaultValue(0)]
        internal uint Bz {
            get {
                return this.internalOfferedDefinitionIdentifier;
            }
            // Changing this after B() has cached a definition has no effect on what B() returns.
            set {
                this.internalOfferedDefinitionIdentifier = value;
            }
        }
        
        /// <summary>
        /// Gets the amount of the offer (default value = <value>1</value>).
        /// </summary>
        [ProtoMember(13)]
        [Property(PropertyName="P13")]
        [DefaultValue(1)]
        public uint bA {
            // Keep the initializer equal to DefaultValue(1). protobuf-net omits a stored 1 on
            // write and does not assign it on read, so only the initializer supplies it.
            get {
                return this.internalOfferedAmount;
            }
            internal set {
                this.internalOfferedAmount = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list of definitions which are allowed to have this offer.
        /// </summary>
        public ICollection<RootDefinition> c() {
            // Check field
            if ((null == this.internalOfferOwnerDefinitionsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                // Taken before try, so finally releases only a lock that is held.
                System.Threading.Monitor.Enter(syncRoot);
                // Re-checked under the lock so only one thread builds the set; a thread that
                // waited returns the one already built.
                try {
                    // Check field
                    if ((null == this.internalOfferOwnerDefinitionsList)) {
                        // Get array
                        uint[] array = this.ba;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        EnhancedHashSet<RootDefinition> definitionSet = new EnhancedHashSet<RootDefinition>(length);
                        // A null array gives an empty set, never null. Unmatched identifiers are
                        // skipped, so [3, 8] with 8 unknown gives one owner.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            RootDefinition definition = ((EntityDefinitionBase)this).Manager.Roots.A(array[i]);
                            if ((null != definition)) {
                                // Owners and categories go into an EnhancedHashSet, while charges
                                // and rewards go into a List. Only the List-based getters are
                                // shown to keep identifier order and repeats.
                                definitionSet.Add(definition);
                            }
                        }
                        // Assigned only after the loop, so if a lookup throws, the field stays
                        // null and the next call rebuilds.
                        this.internalOfferOwnerDefinitionsList = new ReadOnlyEnhancedHashSet<RootDefinition>(definitionSet);
                    }
                }
                finally {
                    // Released in finally so a failing lookup does not leave SyncRoot held.
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalOfferOwnerDefinitionsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the definitions which are allowed to have this offer.
        /// </summary>
        [ProtoMember(14)]
        [Property(PropertyName="P14")]
        internal uint[] ba {
            private get {
                return this.internalOfferOwnerDefinitionIdentifiers;
            }
            // Set by deserialization. It must be in place before the first c() call, whose result
            // is cached.
            set {
                this.internalOfferOwnerDefinitionIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list of charge definitions for this offer.
        /// </summary>
        public ICollection<ChargeDefinition> d() {
            // Check field
            if ((null == this.internalOfferChargeDefinitionsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                // Re-checked under the lock so only one thread builds the list.
                try {
                    // Check field
                    if ((null == this.internalOfferChargeDefinitionsList)) {
                        // Get array
                        uint[] array = this.bB;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        List<ChargeDefinition> chargeList = new List<ChargeDefinition>(length);
                        // Charges keep identifier order and repeats: [4, 4] adds the match for 4
                        // twice. Unknown identifiers are skipped.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            ChargeDefinition definition = ((EntityDefinitionBase)this).Manager.Charges.A(array[i]);
                            if ((null != definition)) {
                                chargeList.Add(definition);
                            }
                        }
                        // Cached for the life of the definition; bB is not read again.
                        this.internalOfferChargeDefinitionsList = new ReadOnlyList<ChargeDefinition>(chargeList);
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalOfferChargeDefinitionsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the charge definitions for this offer.
        /// </summary>
        [ProtoMember(16)]
        [Property(PropertyName="P16")]
        internal uint[] bB {
            private get {
                return this.internalOfferChargeDefinitionIdentifiers;
            }
            // Must be set before the first d() call to take effect.
            set {
                this.internalOfferChargeDefinitionIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list of category definitions for this offer.
        /// </summary>
        public ICollection<CategoryDefinition> e() {
            // Check field
            if ((null == this.internalOfferCategoryDefinitionsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                try {
                    // Check field
                    if ((null == this.internalOfferCategoryDefinitionsList)) {
                        // Get array
                        uint[] array = this.bb;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        EnhancedHashSet<CategoryDefinition> categorieSet = new EnhancedHashSet<CategoryDefinition>(length);
                        // Unknown identifiers are skipped, and a null array gives an empty set,
                        // never null.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            CategoryDefinition definition = ((EntityDefinitionBase)this).Manager.Categories.A(array[i]);
                            if ((null != definition)) {
                                categorieSet.Add(definition);
                            }
                        }
                        // Cached; later assignments to bb are not seen by e().
                        this.internalOfferCategoryDefinitionsList = new ReadOnlyEnhancedHashSet<CategoryDefinition>(categorieSet);
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalOfferCategoryDefinitionsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the category definitions for this offer.
        /// </summary>
        [ProtoMember(46)]
        [Property(PropertyName="P46")]
        internal uint[] bb {
            private get {
                return this.internalOfferCategoryDefinitionIdentifiers;
            }
            // Must be set before the first e() call to take effect.
            set {
                this.internalOfferCategoryDefinitionIdentifiers = value;
            }
        }
        
        public string PaymentIdentifier { get { return bC; } }

        /// <summary>
        /// Gets the identifier of an additional and corresponding payment definition.
        /// </summary>
        [ProtoMember(143)]
        [Property(PropertyName="P143")]
        [DefaultValue("")]
        public string bC {
            // Keep the initializer equal to DefaultValue(""). A stored empty string is omitted on
            // write, and on read only the initializer supplies it.
            get {
                return this.internalPaymentIdentifier;
            }
            internal set {
                this.internalPaymentIdentifier = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list of reward definitions which define the rewards to reward.
        /// </summary>
        public ICollection<RewardDefinition> G() {
            // Check field
            if ((null == this.internalOfferExecutedRewardsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                try {
                    // Check field
                    if ((null == this.internalOfferExecutedRewardsList)) {
                        // Get array
                        uint[] array = this.bc;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        List<RewardDefinition> rewardList = new List<RewardDefinition>(length);
                        // Resolved like the charge list: order and repeats are kept, unknown
                        // identifiers are skipped, and a null array gives an empty list.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            RewardDefinition definition = ((EntityDefinitionBase)this).Manager.Rewards.A(array[i]);
                            if ((null != definition)) {
                                rewardList.Add(definition);
                            }
                        }
                        // Built once; assigning bc afterwards changes nothing here.
                        this.internalOfferExecutedRewardsList = new ReadOnlyList<RewardDefinition>(rewardList);
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalOfferExecutedRewardsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the reward definitions which define the rewards to reward.
        /// </summary>
        [ProtoMember(147)]
        [Property(PropertyName="P147")]
        internal uint[] bc {
            private get {
                return this.internalOfferExecutedRewardIdentifiers;
            }
            // Must be set before the first G() call to take effect.
            set {
                this.internalOfferExecutedRewardIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list of reward definitions which define the rewards to reward upfront.
        /// </summary>
        public ICollection<RewardDefinition> H() {
            // Check field
            if ((null == this.internalOfferExecutedUpfrontRewardsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                try {
                    // Check field
                    if ((null == this.internalOfferExecutedUpfrontRewardsList)) {
                        // Get array
                        uint[] array = this.bD;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        List<RewardDefinition> rewardList = new List<RewardDefinition>(length);
                        // Resolved the same way as G(), but from bD.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            RewardDefinition definition = ((EntityDefinitionBase)this).Manager.Rewards.A(array[i]);
                            if ((null != definition)) {
                                rewardList.Add(definition);
                            }
                        }
                        // Built once; assigning bD afterwards changes nothing here.
                        this.internalOfferExecutedUpfrontRewardsList = new ReadOnlyList<RewardDefinition>(rewardList);
                    }
                }
                finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalOfferExecutedUpfrontRewardsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the reward definitions which define the rewards to reward upfront.
        /// </summary>
        [ProtoMember(225)]
        [Property(PropertyName="P225")]
        internal uint[] bD {
            private get {
                return this.internalOfferExecutedUpfrontRewardIdentifiers;
            }
            // Must be set before the first H() call to take effect.
            set {
                this.internalOfferExecutedUpfrontRewardIdentifiers = value;
            }
        }
    }
}
