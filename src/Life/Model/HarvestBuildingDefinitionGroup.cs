/*
 * Definition group for HarvestBuildingDefinition; B() returns that type and b() the List of it, in
 * step with the base's type argument.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class HarvestBuildingDefinitionGroup : DefinitionGroupCollection<HarvestBuildingDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 0x35 to the base.
        /// </summary>
        internal HarvestBuildingDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x35)
        {
        }

        public override System.Type B()
        {
            return typeof(HarvestBuildingDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<HarvestBuildingDefinition>);
        }
    }
}
