/*
 * Definition group for ProbabilityDefinition; the overrides report it and
 * List<ProbabilityDefinition> as element and list types.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class ProbabilityDefinitionGroup : DefinitionGroupCollection<ProbabilityDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Hands the manager and 0x38 to the base; no other group here uses 0x38.
        /// </summary>
        internal ProbabilityDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x38)
        {
        }

        public override System.Type B()
        {
            return typeof(ProbabilityDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<ProbabilityDefinition>);
        }
    }
}
