using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Decoration or street: it can be edited, is constructed and then idles.
  /// </summary>
  internal sealed class DefaultDecorationBehaviour : TileObjectBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new ConstructDecorator(this, TileObjectViewState.Idle, false),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
