/*
 * Declares the ItemManager group for DemandOfferItem objects. It has the same shape as the other
 * item groups, but its persistence is Removable; its item type is DemandOfferItem and its group
 * type is List<DemandOfferItem>.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class DemandOfferItemGroup : ItemGroupCollection<DemandOfferItem>
    {
        /// <summary>
        /// The constructor is internal, so the group is created only inside this assembly, with the
        /// owner passed to the base constructor.
        /// </summary>
        internal DemandOfferItemGroup(ItemManager owner)
            : base(owner, 59u) { }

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
                return typeof(DemandOfferItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<DemandOfferItem>);
            }
        }
    }
}
