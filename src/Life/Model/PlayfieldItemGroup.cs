/*
 * Declares the ItemManager group for PlayfieldItem objects. Its overrides give the base collection
 * Archivable persistence, PlayfieldItem as the item type and List<PlayfieldItem> as the group
 * type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class PlayfieldItemGroup : ItemGroupCollection<PlayfieldItem>
    {
        /// <summary>
        /// The constructor is internal; only code in this assembly can create the group, and it
        /// passes its owner to the base constructor.
        /// </summary>
        internal PlayfieldItemGroup(ItemManager owner)
            : base(owner, 17u) { }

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
                return typeof(PlayfieldItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<PlayfieldItem>);
            }
        }
    }
}
