/*
 * Definition group for ChargeDefinition; its two overrides report the element type and
 * List<ChargeDefinition>.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class ChargeDefinitionGroup : DefinitionGroupCollection<ChargeDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes 9 with the manager to the base; the number differs in every group shown.
        /// </summary>
        internal ChargeDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 9)
        {
        }

        public override System.Type B()
        {
            return typeof(ChargeDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<ChargeDefinition>);
        }
    }
}
