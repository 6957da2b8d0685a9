/*
 * Defines a quest building tree with no edit decorators, only construction and the fallback to the
 * Idle view state.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultQuestBuildingStaticBehaviour : TileObjectBehaviourBase
  {
    public DefaultQuestBuildingStaticBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // This is the same list as DefaultQuestBuildingBehaviour minus its two edit entries, and
      // ConstructDecorator still receives true.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructDecorator(this, TileObjectViewState.Idle, true),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
