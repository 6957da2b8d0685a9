/*
 * Declares the ItemManager group for RepositoryItem objects. Its overrides give the base
 * collection Archivable persistence, RepositoryItem as the item type and List<RepositoryItem> as
 * the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class RepositoryItemGroup : ItemGroupCollection<RepositoryItem>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the group; the
        /// owner goes unchanged to the base constructor.
        /// </summary>
        internal RepositoryItemGroup(ItemManager owner)
            : base(owner, 6u) { }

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
                return typeof(RepositoryItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<RepositoryItem>);
            }
        }
    }
}
