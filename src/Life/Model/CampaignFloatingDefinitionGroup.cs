/*
 * Definition group for CampaignFloatingDefinition; B() returns that type and b() the
 * List<CampaignFloatingDefinition> type for the same element.
 */
namespace Life.Model
{
    using Life.Model.Data;
    using System;
    using System.Collections.Generic;

    public class CampaignFloatingDefinitionGroup : DefinitionGroupCollection<CampaignFloatingDefinition>, IGroup, IDefinitionGroupCollection
    {
        /// <summary>
        /// Passes the manager and 55 to the base; no other group here passes 55.
        /// </summary>
        internal CampaignFloatingDefinitionGroup(DefinitionManager definitionManager) : base(definitionManager, 55)
        {
        }

        public override System.Type B()
        {
            return typeof(CampaignFloatingDefinition);
        }

        public override System.Type b()
        {
            return typeof(List<CampaignFloatingDefinition>);
        }
    }
}
