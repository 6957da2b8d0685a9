/*
 * Declares the ItemManager group for StreetItem objects. Its overrides give the base collection
 * Archivable persistence, StreetItem as the item type and List<StreetItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{

    public class StreetItemGroup : ItemGroupCollection<StreetItem>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the group, with
        /// the owner passed to the base constructor.
        /// </summary>
        internal StreetItemGroup(ItemManager owner)
            : base(owner, 12u) { }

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
                return typeof(StreetItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<StreetItem>);
            }
        }
    }
}
