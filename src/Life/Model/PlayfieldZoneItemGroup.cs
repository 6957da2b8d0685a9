/*
 * Declares the ItemManager group for PlayfieldZoneItem objects. Its overrides return Archivable
 * persistence, PlayfieldZoneItem as the item type and List<PlayfieldZoneItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class PlayfieldZoneItemGroup : ItemGroupCollection<PlayfieldZoneItem>
    {
        /// <summary>
        /// The constructor is internal and hands the owner and the fixed value straight to the base
        /// constructor.
        /// </summary>
        internal PlayfieldZoneItemGroup(ItemManager owner)
            : base(owner, 21u) { }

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
                return typeof(PlayfieldZoneItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<PlayfieldZoneItem>);
            }
        }
    }
}
