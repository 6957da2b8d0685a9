/*
 * Definition group for CategoryDefinition, telling the generic base its element type and matching
 * list type.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class CategoryDefinitionGroup : DefinitionGroupCollection<CategoryDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 7 to the base; no other group here passes 7.
        /// </summary>
        internal CategoryDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 7)
        {
        }

        public override System.Type B()
        {
            return typeof(CategoryDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<CategoryDefinition>);
        }
    }
}
