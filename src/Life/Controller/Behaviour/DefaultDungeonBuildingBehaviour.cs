using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Any other building: it is constructed, can be demolished and edited, and otherwise idles.
  /// </summary>
  internal sealed class DefaultDungeonBuildingBehaviour : TileObjectBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructDecorator(this, TileObjectViewState.Idle, true),
        new DestructRunningDecorator(this),
        new DestructTriggerDecorator(this),
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
