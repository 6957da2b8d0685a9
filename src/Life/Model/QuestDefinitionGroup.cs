/*
 * Definition group over QuestDefinition, with B() returning the element type and b() the list
 * type.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class QuestDefinitionGroup : DefinitionGroupCollection<QuestDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 0x27 straight to the base.
        /// </summary>
        internal QuestDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x27)
        {
        }

        public override System.Type B()
        {
            return typeof(QuestDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<QuestDefinition>);
        }
    }
}
