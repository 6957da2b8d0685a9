/*
 * Groups TaskDefinition entries and reports TaskDefinition and List<TaskDefinition> as element and
 * list types.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class TaskDefinitionGroup : DefinitionGroupCollection<TaskDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 40 to the base; the number is unique among these groups.
        /// </summary>
        internal TaskDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 40)
        {
        }

        public override System.Type B()
        {
            return typeof(TaskDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<TaskDefinition>);
        }
    }
}
