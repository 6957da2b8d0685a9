using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Environment object (tree, rock): it is constructed, can be cleared away and otherwise idles.
  /// </summary>
  internal sealed class DefaultEnvironmentBehaviour : TileObjectBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructDecorator(this, TileObjectViewState.Idle, false),
        new DestructRunningDecorator(this),
        new DestructTriggerDecorator(this),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
