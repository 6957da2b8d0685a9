/*
 * Declares the ItemManager group for RewardItem objects. Its overrides return constants:
 * Archivable persistence, RewardItem as the item type and List<RewardItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class RewardItemGroup : ItemGroupCollection<RewardItem>
    {
        /// <summary>
        /// The constructor is internal and passes the owner and the fixed value straight to the
        /// base constructor.
        /// </summary>
        internal RewardItemGroup(ItemManager owner)
            : base(owner, 8u) { }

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
                return typeof(RewardItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<RewardItem>);
            }
        }
    }
}
