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
    /// Defines a test.
    /// </summary>
    [ProtoContract()]
    public sealed class TestDefinition : RootDefinition {
        
        // Container for readonly item
        private ResourceDefinition internalTestResourceItemReadonly;
        /// <summary>
        /// Raw identifier from ProtoMember 41; 0 means no resource.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint internalTestResourceItemIdentifier;
        
        // Container for readonly list
        private ICollection<ResourceDefinition> internalTestResourceListReadonlyList;
        /// <summary>
        /// Raw identifiers from ProtoMember 42, resolved once by C() and then cached.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalTestResourceListIdentifiers;
        
        // Container for readonly value
        private string internalTestDescriptorValueReadonly = string.Empty;
        
        // Container for readonly list
        private List<string> internalTestDescriptorListReadonly = new List<string>(new string[] {
                    string.Empty});
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TestDefinition"/> class.
        /// </summary>
        internal TestDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(TestItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public TestDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == ((EntityDefinitionBase)this).Manager) ? (null) : (((EntityDefinitionBase)this).Manager.Tests));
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
                // throws. A null manager skips registration.
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
        
        /// <summary>
        /// Gets the resource definition (readonly).
        /// </summary>
        public ResourceDefinition B() {
            // Check field
            if (((0 < this.bF) 
                        && (null == this.internalTestResourceItemReadonly))) {
                // Looked up only for a non-zero identifier while nothing is cached. Identifier 0
                // yields null, and a null lookup result is retried on the next call. Once a value
                // is cached, later changes to bF are ignored.
                this.internalTestResourceItemReadonly = ((EntityDefinitionBase)this).Manager.Resources.A(this.bF);
            }
            // Return definition
            return this.internalTestResourceItemReadonly;
        }
        
        /// <summary>
        /// Gets or sets the identifier of the resource definition which is readonly (default value = <value>0</value>).
        /// </summary>
        [ProtoMember(41)]
        [Property(PropertyName="P41")]
        [DefaultValue(0)]
        internal uint bF {
            get {
                return this.internalTestResourceItemIdentifier;
            }
            set {
                this.internalTestResourceItemIdentifier = value;
            }
        }
        
        /// <summary>
        /// Gets a read-only list (readonly).
        /// </summary>
        public ICollection<ResourceDefinition> C() {
            // Check field
            if ((null == this.internalTestResourceListReadonlyList)) {
                // Local variables
                object syncRoot = this.SyncRoot;
                System.Threading.Monitor.Enter(syncRoot);
                // Re-checked under the lock so only one thread builds the set.
                try {
                    // Check field
                    if ((null == this.internalTestResourceListReadonlyList)) {
                        // Get array
                        uint[] array = this.bf;
                        
                        // Calculate length
                        int length = ((null == array)
                                    ? (0)
                                    : (array.Length));
                        
                        // Create list
                        EnhancedHashSet<ResourceDefinition> definitionSet = new EnhancedHashSet<ResourceDefinition>(length);
                        // Unknown identifiers are skipped, and a null array gives an empty set,
                        // never null.
                        for (int i = 0; (i < length); i = (i + 1)) {
                            // Try to add definition
                            ResourceDefinition definition = ((EntityDefinitionBase)this).Manager.Resources.A(array[i]);
                            if ((null != definition)) {
                                definitionSet.Add(definition);
                            }
                        }
                        // Assigned after the loop, so a throw leaves the field null for a retry.
                        this.internalTestResourceListReadonlyList = new ReadOnlyEnhancedHashSet<ResourceDefinition>(definitionSet);
                    }
                }
                finally {
                    // Released in finally so a failing lookup does not leave SyncRoot held.
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
            // Return list
            return this.internalTestResourceListReadonlyList;
        }
        
        /// <summary>
        /// Gets or sets the resource definition identifiers which are readonly.
        /// </summary>
        [ProtoMember(42)]
        [Property(PropertyName="P42")]
        internal uint[] bf {
            private get {
                return this.internalTestResourceListIdentifiers;
            }
            // Must be set before the first C() call to take effect.
            set {
                this.internalTestResourceListIdentifiers = value;
            }
        }
        
        /// <summary>
        /// Gets a property value which is readonly (default value = <value></value>).
        /// </summary>
        [ProtoMember(43)]
        [Property(PropertyName="P43")]
        [DefaultValue("")]
        public string bG {
            // Keep the initializer equal to DefaultValue(""). A stored empty string is omitted on
            // write and restored only by the initializer on read.
            get {
                return this.internalTestDescriptorValueReadonly;
            }
            internal set {
                this.internalTestDescriptorValueReadonly = value;
            }
        }
        
        /// <summary>
        /// Gets a list which is readonly.
        /// </summary>
        [ProtoMember(44)]
        [Property(PropertyName="P44")]
        public List<string> bg {
            // Returns the same list instance every time. A new instance starts with one empty
            // string element.
            get {
                return this.internalTestDescriptorListReadonly;
            }
            internal set {
                this.internalTestDescriptorListReadonly = value;
            }
        }
    }
}
