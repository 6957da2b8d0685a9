/*
 * Declares the ItemManager group for CharacterItem objects. Its overrides give the base collection
 * three constants: NotPersistent persistence, CharacterItem as the item type and
 * List<CharacterItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class CharacterItemGroup : ItemGroupCollection<CharacterItem>
    {
        /// <summary>
        /// Only code in this assembly can build the group; it passes its owner and the fixed value
        /// straight to the base constructor.
        /// </summary>
        internal CharacterItemGroup(ItemManager owner)
            : base(owner, 51u) { }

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
                return typeof(CharacterItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<CharacterItem>);
            }
        }
    }
}
