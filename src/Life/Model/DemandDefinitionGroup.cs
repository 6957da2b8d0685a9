/*
 * Definition group for DemandDefinition, reporting DemandDefinition and List<DemandDefinition> as
 * its element and list types.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class DemandDefinitionGroup : DefinitionGroupCollection<DemandDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 0x3a, a number shared with no other group here.
        /// </summary>
        internal DemandDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x3a)
        {
        }

        public override System.Type B()
        {
            return typeof(DemandDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<DemandDefinition>);
        }
    }
}
