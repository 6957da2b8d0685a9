namespace Life.Model {
    using System;
    using System.Collections.Generic;
    using Life.Model.Data;
    
    
    /// <summary>
    /// Defines a definition group of artifact definitions.
    /// </summary>
    public class ArtifactDefinitionGroup : DefinitionGroupCollection<ArtifactDefinition>, IDefinitionGroupCollection {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ArtifactDefinitionGroup"/> class.
        /// </summary>
        /// <param name="definitionManager">
        /// The repository this definition group belongs to.
        /// </param>
        internal ArtifactDefinitionGroup(DefinitionManager definitionManager) : 
                base(definitionManager, 50) {
        }
        
        /// <summary>
        /// Gets the type of the definition.
        /// </summary>
        public override Type B() {
            // Return type of definition
            return typeof(ArtifactDefinition);
        }
        
        /// <summary>
        /// Gets the type of the internal list.
        /// </summary>
        public override Type b() {
            // Return type of list
            return typeof(List<ArtifactDefinition>);
        }
    }
}
