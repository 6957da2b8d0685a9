/*
 * Declares the ItemManager group for OfferItem objects. Its overrides return constants:
 * NotPersistent persistence, OfferItem as the item type and List<OfferItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class OfferItemGroup : ItemGroupCollection<OfferItem>
    {
        /// <summary>
        /// The constructor is internal and forwards the owner and the fixed value unchanged to the
        /// base constructor.
        /// </summary>
        internal OfferItemGroup(ItemManager owner)
            : base(owner, 14u) { }

        public override ItemManager.PersistenceType PersistenceType
        {
            get
            {
                return ItemManager.PersistenceType.NotPersistent;
            }
        }

        public override System.Type ItemType
        {
            get
            {
                return typeof(OfferItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<OfferItem>);
            }
        }
    }
}
