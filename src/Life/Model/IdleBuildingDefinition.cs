namespace Life.Model {
    using System;
    using ProtoBuf;
    
    
    /// <summary>
    /// Defines an idle building.
    /// </summary>
    [ProtoContract()]
    public sealed class IdleBuildingDefinition : TileObjectDefinition {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="IdleBuildingDefinition"/> class.
        /// </summary>
        internal IdleBuildingDefinition() {
        }
        
        /// <summary>
        /// Returns the type of this definition's corresponding item.
        /// </summary>
        public override Type A() {
            // Return type of item
            return typeof(IdleBuildingItem);
        }
        
        /// <summary>
        /// Returns the group this definition belongs to.
        /// </summary>
        public IdleBuildingDefinitionGroup a() {
            // Return definition group (if any)
            return ((null == this.Manager) ? (null) : (this.Manager.IdleBuildings));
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
                // throws. Like harvest and street definitions, this one is also added through g().
                // A null manager skips all registration.
                this.a().A(this);
                
                // Add definition group
                definitionManager.TileObjects.A(this);
                
                // Add to root definitions
                definitionManager.Roots.A(this);
            }
        }
    }
}
