namespace Life.Model {
    using System;
    using System.Collections.Generic;
    using Life.Model.Data;
    
    
    /// <summary>
    /// Defines a definition group of booster definitions.
    /// </summary>
    public class BoosterDefinitionGroup : DefinitionGroupCollection<BoosterDefinition>, IDefinitionGroupCollection {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BoosterDefinitionGroup"/> class.
        /// </summary>
        /// <param name="definitionManager">
        /// The repository this definition group belongs to.
        /// </param>
        internal BoosterDefinitionGroup(DefinitionManager definitionManager) : 
                base(definitionManager, 11) {
        }
        
        /// <summary>
        /// Gets the type of the definition.
        /// </summary>
        public override Type B() {
            // Return type of definition
            return typeof(BoosterDefinition);
        }
        
        /// <summary>
        /// Gets the type of the internal list.
        /// </summary>
        public override Type b() {
            // Return type of list
            return typeof(List<BoosterDefinition>);
        }
    }
}
