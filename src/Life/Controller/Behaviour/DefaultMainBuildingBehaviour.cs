/*
 * Defines a main building's behaviour tree, which runs construction and otherwise falls back to
 * setting the Idle view state.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultMainBuildingBehaviour : TileObjectBehaviourBase
  {
    public DefaultMainBuildingBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // A new selector is built on every call, and ConstructDecorator gets false here while the
      // quest buildings pass true.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructDecorator(this, TileObjectViewState.Idle, false),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
