/*
 * Defines a quest building's tree, which puts the editing decorators first, then construction,
 * then the fallback to the Idle view state.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultQuestBuildingBehaviour : TileObjectBehaviourBase
  {
    public DefaultQuestBuildingBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // ConstructDecorator gets true here, as in the static quest building. The main buildings
      // pass false instead.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        // Must check edit before construct, because construct interferes with edit view.
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new ConstructDecorator(this, TileObjectViewState.Idle, true),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
