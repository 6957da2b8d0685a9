/*
 * Definition group for RepositoryDefinition, naming RepositoryDefinition and
 * List<RepositoryDefinition> as its element and list types.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class RepositoryDefinitionGroup : DefinitionGroupCollection<RepositoryDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 6 to the base; each group here passes a distinct number.
        /// </summary>
        internal RepositoryDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 6)
        {
        }

        public override System.Type B()
        {
            return typeof(RepositoryDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<RepositoryDefinition>);
        }
    }
}
