/*
 * Gives a monster harvest building its behaviour tree. Construction, destruction and editing are
 * tried in order, then a production loop that never breaks, so the tree has no repair node.
 * Harvest readiness uses 1.0, which coincides with a finished cycle.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
    sealed class DefaultMonsterBehaviour : HarvestBuildingBehaviourBase
    {
        public override Composite<TileObjectBehaviourContext> GetRootComposite()
        {
            return new PrioritySelector<TileObjectBehaviourContext>(
                new ConstructAndRepairDecorator(this, TileObjectViewState.Idle), 
                new DestructRunningAndProduceDecorator(this), 
                new DestructTriggerDecorator(this), 
                new EditRunningDecorator(this), 
                new EditTriggerDecorator(this), 
                new ProductionLoopNeverBrokenDecorator(this, 1.0f));
        }
    }
}
