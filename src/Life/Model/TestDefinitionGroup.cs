/*
 * Definition group for TestDefinition, with B() giving the element type and b()
 * List<TestDefinition>.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class TestDefinitionGroup : DefinitionGroupCollection<TestDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Hands the manager and 0x17 to the base constructor unchanged.
        /// </summary>
        internal TestDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x17)
        {
        }

        public override System.Type B()
        {
            return typeof(TestDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<TestDefinition>);
        }
    }
}
