/*
 * Declares the ItemManager group for IdleBuildingItem objects. Its overrides give the base
 * collection Archivable persistence, IdleBuildingItem as the item type and List<IdleBuildingItem>
 * as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class IdleBuildingItemGroup : ItemGroupCollection<IdleBuildingItem>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the group; the
        /// owner and the fixed value go to the base constructor.
        /// </summary>
        internal IdleBuildingItemGroup(ItemManager owner)
            : base(owner, 5u) { }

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
                return typeof(IdleBuildingItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<IdleBuildingItem>);
            }
        }
    }
}
