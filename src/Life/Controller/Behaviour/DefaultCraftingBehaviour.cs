using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Crafting building: like the other harvest buildings, but each order produces once instead of
  /// looping.
  /// </summary>
  internal sealed class DefaultCraftingBehaviour : HarvestBuildingBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructAndRepairDecorator(this, TileObjectViewState.Idle),
        new DestructRunningAndProduceDecorator(this),
        new DestructTriggerDecorator(this),
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new RepairDecorator(this),
        new ProductionSingleDecorator(this),
      });
    }
  }
}
