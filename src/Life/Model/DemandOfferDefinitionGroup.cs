/*
 * Holds DemandOfferDefinition entries as a definition group and names their element and list types
 * through B() and b().
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class DemandOfferDefinitionGroup : DefinitionGroupCollection<DemandOfferDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// The manager and 0x3b go to the base unchanged.
        /// </summary>
        internal DemandOfferDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 0x3b)
        {
        }

        public override System.Type B()
        {
            return typeof(DemandOfferDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<DemandOfferDefinition>);
        }
    }
}
