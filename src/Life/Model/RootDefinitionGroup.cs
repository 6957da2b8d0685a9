/*
 * Definition group for RootDefinition; B() and b() return RootDefinition and List<RootDefinition>.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class RootDefinitionGroup : DefinitionGroupCollection<RootDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes 1, the smallest number any group here uses, with the manager to the base.
        /// </summary>
        internal RootDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 1)
        {
        }

        public override System.Type B()
        {
            return typeof(RootDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<RootDefinition>);
        }
    }
}
