/*
 * Declares the ItemManager group that holds CampaignItem objects. The base collection gets
 * Removable persistence, CampaignItem as the item type and List<CampaignItem> as the group type
 * from these constant overrides.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class CampaignItemGroup : ItemGroupCollection<CampaignItem>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the group; the
        /// owner and the fixed value go unchanged to the base constructor.
        /// </summary>
        internal CampaignItemGroup(ItemManager owner)
            : base(owner, 54u) { }

        public override ItemManager.PersistenceType PersistenceType
        {
            get
            {
                return ItemManager.PersistenceType.Removable;
            }
        }

        public override System.Type ItemType
        {
            get
            {
                return typeof(CampaignItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<CampaignItem>);
            }
        }
    }
}
