/*
 * Holds the demand item and the triggering event for one tick of the fortune wheel tree. The event
 * is stored as the parent, and GetEvent and HasEvent read it back. TimeStamp reads its value from
 * the demand's manager.
 */
using Life.Model;
using Life.Model.Data;
namespace CastleLife.Controller.Behaviour
{
    public class DemandFortuneWheelContext : IBehaviourContext
    {
        private DemandItem demand;

        private IBehaviourTreeEvent parent;

        public DemandFortuneWheelContext(DemandItem demand, IBehaviourTreeEvent parent)
        {
            this.Demand(demand);
            this.Parent(parent);
        }

        public long Id
        {
            // Throws NullReferenceException when the context holds no demand, as it does when the
            // actor passed to the behaviour is not a DemandItem.
            get { return this.demand.Id; }
        }

        public DemandItem Demand()
        {
            return this.demand;
        }

        private void Demand(DemandItem demand)
        {
            this.demand = demand;
        }

        public IBehaviourTreeEvent Parent()
        {
            return this.parent;
        }

        private void Parent(IBehaviourTreeEvent parent)
        {
            this.parent = parent;
        }

        public bool HasEvent<A>()
        {
            // False whenever there is no event, whatever A is.
            return GetEvent() != null && GetEvent() is A;
        }

        public IBehaviourTreeEvent GetEvent()
        {
            return Parent();
        }

        public long TimeStamp()
        {
            return Demand().Manager.a();
        }
    }
}
