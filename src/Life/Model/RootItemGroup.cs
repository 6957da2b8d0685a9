/*
 * Declares the ItemManager group for RootItem objects. Among the item groups shown, only this one
 * reports Root persistence; its item type is RootItem and its group type is List<RootItem>.
 */
using Life.Model.Data;

namespace Life.Model
{

    public class RootItemGroup : ItemGroupCollection<RootItem>
    {
        /// <summary>
        /// The constructor is internal and forwards the owner and the fixed value to the base
        /// constructor.
        /// </summary>
        internal RootItemGroup(ItemManager owner)
            : base(owner, 1u) { }

        public override ItemManager.PersistenceType PersistenceType
        {
            get
            {
                return ItemManager.PersistenceType.Root;
            }
        }

        public override System.Type ItemType
        {
            get
            {
                return typeof(RootItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<RootItem>);
            }
        }
    }
}
