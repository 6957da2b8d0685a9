/*
 * Definition group for WidgetDefinition, reporting the element type and List<WidgetDefinition> to
 * callers.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class WidgetDefinitionGroup : DefinitionGroupCollection<WidgetDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Hands the manager and 0x3c to the base; 0x3c is the largest number among these groups.
        /// </summary>
        internal WidgetDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x3c)
        {
        }

        public override System.Type B()
        {
            return typeof(WidgetDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<WidgetDefinition>);
        }
    }
}
