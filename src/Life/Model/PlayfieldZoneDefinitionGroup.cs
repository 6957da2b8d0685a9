/*
 * Groups PlayfieldZoneDefinition entries; B() names the element type and b() returns
 * List<PlayfieldZoneDefinition>, over the same type the base is generic on.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class PlayfieldZoneDefinitionGroup : DefinitionGroupCollection<PlayfieldZoneDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Sends the manager and 0x15 to the base.
        /// </summary>
        internal PlayfieldZoneDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x15)
        {
        }

        public override System.Type B()
        {
            return typeof(PlayfieldZoneDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<PlayfieldZoneDefinition>);
        }
    }
}
