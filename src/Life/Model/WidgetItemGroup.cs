/*
 * Declares the ItemManager group for WidgetItem objects. Its overrides give the base collection
 * Archivable persistence, WidgetItem as the item type and List<WidgetItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class WidgetItemGroup : ItemGroupCollection<WidgetItem>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the group; the
        /// owner goes to the base constructor.
        /// </summary>
        internal WidgetItemGroup(ItemManager owner)
            : base(owner, 60u) { }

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
                return typeof(WidgetItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<WidgetItem>);
            }
        }
    }
}
