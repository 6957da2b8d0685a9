namespace Life.Model {
    using System;
    using System.Collections.Generic;
    using Life.Model.Data;
    
    
    /// <summary>
    /// Defines a definition group of campaign definitions.
    /// </summary>
    public class CampaignDefinitionGroup : DefinitionGroupCollection<CampaignDefinition>, IDefinitionGroupCollection {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignDefinitionGroup"/> class.
        /// </summary>
        /// <param name="definitionManager">
        /// The repository this definition group belongs to.
        /// </param>
        internal CampaignDefinitionGroup(DefinitionManager definitionManager) : 
                base(definitionManager, 54) {
        }
        
        /// <summary>
        /// Gets the type of the definition.
        /// </summary>
        public override Type B() {
            // Return type of definition
            return typeof(CampaignDefinition);
        }
        
        /// <summary>
        /// Gets the type of the internal list.
        /// </summary>
        public override Type b() {
            // Return type of list
            return typeof(List<CampaignDefinition>);
        }
    }
}
