namespace Life.Model {
    using System;
    using ProtoBuf;
    
    
    /// <summary>
    /// Defines an Inherence.
    /// </summary>
    [ProtoContract()]
    public sealed class InherenceDefinition : RootDefinition {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InherenceDefinition"/> class.
        /// </summary>
        internal InherenceDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return null;
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public InherenceDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == this.Manager) ? (null) : (this.Manager.Inherences));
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
                // throws. Unlike the building definitions there is no g() step, and A() returns
                // null because no item type exists for it.
                this.a().A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
    }
}
