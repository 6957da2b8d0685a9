/*
 * Declares the ItemManager group for TestItem objects. Its overrides return NotPersistent
 * persistence, TestItem as the item type and List<TestItem> as the group type, and these are the
 * same for every instance.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class TestItemGroup : ItemGroupCollection<TestItem>
    {
        /// <summary>
        /// The constructor is internal and hands the owner and the fixed value to the base
        /// constructor.
        /// </summary>
        internal TestItemGroup(ItemManager owner)
            : base(owner, 23u) { }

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
                return typeof(TestItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<TestItem>);
            }
        }
    }
}
