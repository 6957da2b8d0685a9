/*
 * Declares the ItemManager group for UserItem objects. Its overrides return constants: Archivable
 * persistence, UserItem as the item type and List<UserItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class UserItemGroup : ItemGroupCollection<UserItem>
    {
        /// <summary>
        /// The constructor is internal and forwards the owner and the fixed value unchanged to the
        /// base constructor.
        /// </summary>
        internal UserItemGroup(ItemManager owner)
            : base(owner, 20u) { }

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
                return typeof(UserItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<UserItem>);
            }
        }
    }
}
