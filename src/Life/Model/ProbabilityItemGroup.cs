/*
 * Declares the ItemManager group for ProbabilityItem objects. Its overrides give the base
 * collection NotPersistent persistence, ProbabilityItem as the item type and List<ProbabilityItem>
 * as the group type.
 */
using Life.Model.Data;

namespace Life.Model
{
    public class ProbabilityItemGroup : ItemGroupCollection<ProbabilityItem>
    {
        /// <summary>
        /// The constructor is internal, so the group is created only inside this assembly, with the
        /// owner passed to the base constructor.
        /// </summary>
        internal ProbabilityItemGroup(ItemManager owner)
            : base(owner, 56u) { }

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
                return typeof(ProbabilityItem);
            }
        }

        public override System.Type GroupType
        {
            get
            {
                return typeof(System.Collections.Generic.List<ProbabilityItem>);
            }
        }
    }
}
