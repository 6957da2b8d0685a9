/*
 * Definition group for TileObjectDefinition; B() returns that type and b() the List of it.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class TileObjectDefinitionGroup : DefinitionGroupCollection<TileObjectDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Forwards the manager and 15 to the base; no other group here uses 15.
        /// </summary>
        internal TileObjectDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 15)
        {
        }

        public override System.Type B()
        {
            return typeof(TileObjectDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<TileObjectDefinition>);
        }
    }
}
