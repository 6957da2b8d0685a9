/*
 * Declares the ItemManager group for HarvestBuildingItem objects. The base collection reads three
 * constants from these overrides: Archivable persistence, HarvestBuildingItem as the item type and
 * List<HarvestBuildingItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class HarvestBuildingItemGroup : ItemGroupCollection<HarvestBuildingItem>
    {
        /// <summary>
        /// The constructor is internal; it hands the owner and the fixed value to the base
        /// constructor without changing them.
        /// </summary>
        internal HarvestBuildingItemGroup(ItemManager owner)
            : base(owner, 53u) { }

        public override ItemManager.PersistenceType PersistenceType
        {
            get
            {
                return ItemManager.PersistenceType.Archivable;
            }
        }

        public override System.Type ItemType
        {
            get
            {
                return typeof(HarvestBuildingItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<HarvestBuildingItem>);
            }
        }
    }
}
