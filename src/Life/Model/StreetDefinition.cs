namespace Life.Model {
    using System;
    using ProtoBuf;
    
    
    /// <summary>
    /// Defines a street.
    /// </summary>
    [ProtoContract()]
    public sealed class StreetDefinition : TileObjectDefinition {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StreetDefinition"/> class.
        /// </summary>
        internal StreetDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(StreetItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public StreetDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == this.Manager) ? (null) : (this.Manager.Streets));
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
                // throws. Like harvest and idle buildings, streets are also added through g().
                this.a().A(this);
                
                // Add definition group
                definitionManager.TileObjects.A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
    }
}
