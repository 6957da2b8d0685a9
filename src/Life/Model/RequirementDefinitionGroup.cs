/*
 * Holds RequirementDefinition entries; B() reports the element type and b() the matching List type
 * for this group.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class RequirementDefinitionGroup : DefinitionGroupCollection<RequirementDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 10 on to the base unchanged.
        /// </summary>
        internal RequirementDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 10)
        {
        }

        public override System.Type B()
        {
            return typeof(RequirementDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<RequirementDefinition>);
        }
    }
}
