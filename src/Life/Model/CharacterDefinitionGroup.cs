/*
 * Groups CharacterDefinition entries; B() gives the element type and b() the
 * List<CharacterDefinition> type for the same element.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class CharacterDefinitionGroup : DefinitionGroupCollection<CharacterDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Hands the manager and 0x33 to the base constructor; each group in these files uses its
        /// own number.
        /// </summary>
        internal CharacterDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x33)
        {
        }

        public override System.Type B()
        {
            return typeof(CharacterDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<CharacterDefinition>);
        }
    }
}
