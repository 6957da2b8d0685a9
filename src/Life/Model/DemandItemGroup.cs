/*
 * Declares the ItemManager group for DemandItem objects. Its overrides report Archivable
 * persistence, DemandItem as the item type and List<DemandItem> as the group type, and these are
 * the same for every instance.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class DemandItemGroup : ItemGroupCollection<DemandItem>
    {
        /// <summary>
        /// The constructor is internal and forwards the owner and the fixed value to the base
        /// constructor.
        /// </summary>
        internal DemandItemGroup(ItemManager owner)
            : base(owner, 58u) { }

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
                return typeof(DemandItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<DemandItem>);
            }
        }

    }
}
