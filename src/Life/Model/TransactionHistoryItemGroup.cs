/*
 * Declares the ItemManager group for TransactionHistoryItem objects. Its overrides give the base
 * collection three constants: Archivable persistence, TransactionHistoryItem as the item type and
 * List<TransactionHistoryItem> as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class TransactionHistoryItemGroup : ItemGroupCollection<TransactionHistoryItem>
    {
        /// <summary>
        /// The constructor is internal, so the group is created only inside this assembly, with the
        /// owner passed to the base constructor.
        /// </summary>
        internal TransactionHistoryItemGroup(ItemManager owner)
            : base(owner, 31u) { }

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
                return typeof(TransactionHistoryItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<TransactionHistoryItem>);
            }
        }
    }
}
