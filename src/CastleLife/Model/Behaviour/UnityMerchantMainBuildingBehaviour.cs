/*
 * Builds the behaviour tree for the merchant main building. After harvest icons, asset,
 * construction and selection effects, a priority selector handles removal, a popup on focus while
 * idle, the construct and destruct loops, and a full edit loop.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;

namespace CastleLife.Model.Behaviour
{
    public class UnityMerchantMainBuildingBehaviour : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // Unlike the default and goblin main buildings, this one can be destructed: the edit
            // actions include Destruct and the selector carries both destruct loops.
            var editEventActions = new[] { ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct };
            // The focus popup opens only in the Idle state, so focusing while constructing,
            // destructing or editing passes on to the later loops in the selector.
            return new Sequence
                (
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new ConstructEffectDecoratorContinue(this),
                    new ConstructedEffectDecoratorContinue(this),
                    new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                    new PrioritySelector
                                (
                                    new RemoveEventDecorator(this),
                                    new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
                                        new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
                                                    new OpenPopupAction(this, za.bhw.Sx(), za.bhw.wn()))),
                                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wO()),
                                    new DestructingLoopDecorator(this),
                                    new DestructedLoopDecorator(this),
                                    new EditLoopDecorator(this, editEventActions)
                                )
                );
        }
    }
}
