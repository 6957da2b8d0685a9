using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  /// <summary>
  /// Building site (also patches): it can be edited, is constructed with the notify flag and then
  /// idles until an offer replaces it.
  /// </summary>
  internal sealed class DefaultBuildingSiteBehaviour : TileObjectBehaviourBase
  {
    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new ConstructDecorator(this, TileObjectViewState.Idle, true),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
