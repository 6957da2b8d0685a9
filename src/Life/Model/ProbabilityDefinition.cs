namespace Life.Model {
    using System;
    using System.ComponentModel;
    using Common.Serialization;
    using ProtoBuf;
    
    
    /// <summary>
    /// Defines a probability.
    /// </summary>
    [ProtoContract()]
    public sealed class ProbabilityDefinition : RootDefinition {
        
        // Chance of a random event
        private double internalChance = 100;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ProbabilityDefinition"/> class.
        /// </summary>
        internal ProbabilityDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(ProbabilityItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public ProbabilityDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == this.Manager) ? (null) : (this.Manager.Probabilities));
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
                // throws. A null manager makes the method a no-op.
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
        
        /// <summary>
        /// Gets the chance of the random event to occur between 0 and 100 percent (default value = <value>100.00</value>).
        /// </summary>
        [ProtoMember(208)]
        [Property(PropertyName="P208")]
        [DefaultValue(100D)]
        public double bd {
            // Scaled 0 to 100, not 0 to 1, so 25 means one in four. Nothing here clamps the value
            // to that range.
            get {
                return this.internalChance;
            }
            // Keep the initializer equal to DefaultValue(100D). protobuf-net omits a stored 100 on
            // write and relies on the initializer to restore it on read.
            internal set {
                this.internalChance = value;
            }
        }
    }
}
