/*
 * Definition group for PlayfieldDefinition, exposing the element type through B() and the list
 * type through b().
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class PlayfieldDefinitionGroup : DefinitionGroupCollection<PlayfieldDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 0x11 unchanged to the base constructor, like every group here.
        /// </summary>
        internal PlayfieldDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x11)
        {
        }

        public override System.Type B()
        {
            return typeof(PlayfieldDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<PlayfieldDefinition>);
        }
    }
}
