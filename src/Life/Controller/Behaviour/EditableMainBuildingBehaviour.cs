/*
 * Defines an editable main building, whose edit decorators come before construction as in the
 * quest building. The Idle view state is the last fallback.
 */
using Common.Tree;
using Life.Model;

namespace Life.Controller.Behaviour
{
  internal sealed class EditableMainBuildingBehaviour : TileObjectBehaviourBase
  {
    public EditableMainBuildingBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // ConstructDecorator receives false here, as in DefaultMainBuildingBehaviour.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        new ConstructDecorator(this, TileObjectViewState.Idle, false),
        new SetViewStateDecoratorContinue(this, TileObjectViewState.Idle),
      });
    }
  }
}
