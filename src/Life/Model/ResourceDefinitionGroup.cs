/*
 * Definition group for ResourceDefinition; its overrides give ResourceDefinition and
 * List<ResourceDefinition>.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class ResourceDefinitionGroup : DefinitionGroupCollection<ResourceDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Hands the manager and 3 to the base; no other group here uses 3.
        /// </summary>
        internal ResourceDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 3)
        {
        }

        public override System.Type B()
        {
            return typeof(ResourceDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<ResourceDefinition>);
        }
    }
}
