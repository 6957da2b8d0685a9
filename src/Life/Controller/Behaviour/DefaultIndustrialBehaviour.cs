/*
 * Gives an industrial harvest building its behaviour tree. A priority selector tries construction,
 * destruction, editing and repair in that order, and then a production loop. That loop becomes
 * harvestable at 0.7 of a cycle and is passed 0.0769 as its break chance.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
    sealed class DefaultIndustrialBehaviour : HarvestBuildingBehaviourBase
    {
        public override Composite<TileObjectBehaviourContext> GetRootComposite()
        {
            return new PrioritySelector<TileObjectBehaviourContext>(
                new ConstructAndRepairDecorator(this, TileObjectViewState.Idle), 
                new DestructRunningAndProduceDecorator(this), 
                new DestructTriggerDecorator(this), 
                new EditRunningDecorator(this), 
                new EditTriggerDecorator(this), 
                new RepairDecorator(this), 
                new ProductionLoopDecorator(this, 0.7f, 0.0769));
        }
    }
}
