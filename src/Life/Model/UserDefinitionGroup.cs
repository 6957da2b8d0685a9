/*
 * Definition group whose element type is UserDefinition, reported through B(), with
 * List<UserDefinition> from b().
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class UserDefinitionGroup : DefinitionGroupCollection<UserDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 20 to the base constructor.
        /// </summary>
        internal UserDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 20)
        {
        }

        public override System.Type B()
        {
            return typeof(UserDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<UserDefinition>);
        }
    }
}
