/*
 * Defines a production building whose tree ends in a decaying production loop rather than the
 * repair and production-loop pair, with construction, destruction and editing decorators ahead of
 * it.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultProductionDecayBehaviour : HarvestBuildingBehaviourBase
  {
    public DefaultProductionDecayBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // The list order sets the selector's priority, and ProductionDecayLoopDecorator takes the
      // float 0.7f where ProductionLoopDecorator takes a rounded double.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructAndRepairDecorator(this, TileObjectViewState.Idle),
        new DestructRunningAndProduceDecorator(this),
        new DestructTriggerDecorator(this),
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        // Production:
        new ProductionDecayLoopDecorator(this, 0.7f),
      });
    }
  }
}
