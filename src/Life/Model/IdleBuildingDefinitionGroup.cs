/*
 * Definition group for IdleBuildingDefinition, reporting that element type and its List type to
 * callers of B() and b().
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class IdleBuildingDefinitionGroup : DefinitionGroupCollection<IdleBuildingDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 5 to the base.
        /// </summary>
        internal IdleBuildingDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 5)
        {
        }

        public override System.Type B()
        {
            return typeof(IdleBuildingDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<IdleBuildingDefinition>);
        }
    }
}
