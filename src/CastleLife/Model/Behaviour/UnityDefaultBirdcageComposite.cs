/*
 * Builds the behaviour tree for a birdcage tile object. A sequence first passes through the
 * harvest-icon, asset and construction-effect decorators. It then hands control to a priority
 * selector that handles removal, edit mode, a popup on focus while idle, and the construct and
 * destruct loops.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultBirdcageComposite : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // Removal is tried before editing and before the idle focus popup, so a remove event
            // takes precedence. The popup opens only when the view state is Idle and the event is
            // Focused, and the edit loop accepts Apply, Cancel, Rotate and Destruct.
            return new Sequence
                (
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new ConstructEffectDecoratorContinue(this),
                    new ConstructedEffectDecoratorContinue(this),
                    new PrioritySelector
                        (
                            new RemoveEventDecorator(this),
                            new EditLoopDecorator(this, new[] { ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct }),
                            new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
                                new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
                                    new OpenPopupAction(this, za.bhw.Sz(), za.bhw.wE()))),
                            new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.we()),
                            new DestructingLoopDecorator(this),
                            new DestructedLoopDecorator(this)
                        )
                );
        }
    }
}
