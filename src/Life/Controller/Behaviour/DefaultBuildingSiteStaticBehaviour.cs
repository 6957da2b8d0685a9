using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Building site without editing: it is constructed with the notify flag and then idles.
  /// </summary>
  internal sealed class DefaultBuildingSiteStaticBehaviour : TileObjectBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructDecorator(this, TileObjectViewState.Idle, true),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
