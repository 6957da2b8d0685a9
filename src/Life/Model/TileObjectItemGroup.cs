/*
 * Declares the ItemManager group for TileObjectItem objects. Its overrides give the base
 * collection Archivable persistence, TileObjectItem as the item type and List<TileObjectItem> as
 * the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class TileObjectItemGroup : ItemGroupCollection<TileObjectItem>
    {
        /// <summary>
        /// The constructor is internal; only code in this assembly can create the group, and it
        /// forwards its owner to the base constructor.
        /// </summary>
        internal TileObjectItemGroup(ItemManager owner)
            : base(owner, 15u) { }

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
                return typeof(TileObjectItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<TileObjectItem>);
            }
        }
    }
}
