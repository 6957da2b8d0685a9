/*
 * Declares the ItemManager group for QuestItem objects. Its overrides report Archivable
 * persistence, QuestItem as the item type and List<QuestItem> as the group type, and these are the
 * same for every instance.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class QuestItemGroup : ItemGroupCollection<QuestItem>
    {
        /// <summary>
        /// The constructor is internal and forwards the owner and the fixed value to the base
        /// constructor.
        /// </summary>
        internal QuestItemGroup(ItemManager owner)
            : base(owner, 39u) { }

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
                return typeof(QuestItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<QuestItem>);
            }
        }
    }
}
