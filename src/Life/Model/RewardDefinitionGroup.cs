/*
 * Definition group over RewardDefinition, reporting that element type and its List type through
 * B() and b().
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class RewardDefinitionGroup : DefinitionGroupCollection<RewardDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 8 to the base constructor.
        /// </summary>
        internal RewardDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 8)
        {
        }

        public override System.Type B()
        {
            return typeof(RewardDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<RewardDefinition>);
        }
    }
}
