/*
 * Definition group for StreetDefinition, naming the element and list types through its two
 * overrides.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class StreetDefinitionGroup : DefinitionGroupCollection<StreetDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Sends the manager and 12 to the base; no other group here passes 12.
        /// </summary>
        internal StreetDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 12)
        {
        }

        public override System.Type B()
        {
            return typeof(StreetDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<StreetDefinition>);
        }
    }
}
