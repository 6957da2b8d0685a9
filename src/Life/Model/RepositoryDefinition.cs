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
    /// Defines a repository.
    /// </summary>
    [ProtoContract()]
    [ProtoInclude(10017, typeof(PlayfieldDefinition))]
    public class RepositoryDefinition : RootDefinition {
        
        // Defines the definitions which are allowed to own this definition
        private ICollection<UserDefinition> internalRepositoryOwnerDefinitionsList;
        /// <summary>
        /// Raw owner identifiers from ProtoMember 19. B() resolves them once and caches the set.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalRepositoryOwnerDefinitionIdentifiers;
        
        // Defines the amount of packaged instances
        private uint internalSlotAmount;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryDefinition"/> class.
        /// </summary>
        internal RepositoryDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(RepositoryItem);
        }

        public uint id { get { return this.Id; } }

        public Family family { get { return this.Family; } }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public RepositoryDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == ((EntityDefinitionBase)this).Manager) ? (null) : (((EntityDefinitionBase)this).Manager.Repositories));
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
                // throws. The same override also runs for PlayfieldDefinition unless that subclass
                // overrides it.
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
        
        /// <summary>
        /// Gets a read-only list of definitions which are allowed to own this definition.
        /// </summary>
        public ICollection<UserDefinition> B() {
            // Check field
            if ((null == this.internalRepositoryOwnerDefinitionsList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                // Re-checked under the lock so only one thread builds the set.
                try {
                    // Check field
                    if ((null == this.internalRepositoryOwnerDefinitionsList)) {
                        // Get array
                        uint[] array = this.bE;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        EnhancedHashSet<UserDefinition> definitionSet = new EnhancedHashSet<UserDefinition>(length);
                        // Owners are looked up as user definitions. Unknown identifiers are
                        // skipped, and a null array gives an empty set, never null.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            UserDefinition definition = ((EntityDefinitionBase)this).Manager.Users.A(array[i]);
                            if ((null != definition)) {
                                definitionSet.Add(definition);
                            }
                        }
                        // Assigned after the loop, so a throw mid-loop leaves the field null and
                        // the next call retries.
                        this.internalRepositoryOwnerDefinitionsList = new ReadOnlyEnhancedHashSet<UserDefinition>(definitionSet);
                    }
                }
                finally {
                    // Released in finally so a failing lookup does not leave SyncRoot held.
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalRepositoryOwnerDefinitionsList;
        }
        
        /// <summary>
        /// Gets the identifiers of the definitions which are allowed to own this definition.
        /// </summary>
        [ProtoMember(19)]
        [Property(PropertyName="P19")]
        internal uint[] bE {
            private get {
                return this.internalRepositoryOwnerDefinitionIdentifiers;
            }
            // Must be set before the first B() call; the set is not rebuilt afterwards.
            set {
                this.internalRepositoryOwnerDefinitionIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets the amount of packaged instances for this definition.
        /// </summary>
        [ProtoMember(20)]
        [Property(PropertyName="P20")]
        [DefaultValue(0)]
        public uint be {
            // No initializer, so it starts at 0, in line with DefaultValue(0).
            get {
                return this.internalSlotAmount;
            }
            set {
                this.internalSlotAmount = value;
            }
        }
    }
}
