/*
 * Definition group whose entries are InherenceDefinition; B() and b() report that type and
 * List<InherenceDefinition>.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class InherenceDefinitionGroup : DefinitionGroupCollection<InherenceDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 13; each group here passes a number of its own.
        /// </summary>
        internal InherenceDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 13)
        {
        }

        public override System.Type B()
        {
            return typeof(InherenceDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<InherenceDefinition>);
        }
    }
}
