/*
 * Builds the behaviour tree for environment objects, which have no construct loop. After harvest
 * icons, asset and selection effect, a priority selector handles removal, the destruct loops, and
 * an edit loop limited to Cancel and Destruct. It also offers a destruct option on focus while
 * idle and runs DestructItemAction on a destruct event.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultEnvironmentComposite : TileObjectCompositeBaseView 
    {
        public override Composite<object> CreateComposite()
        {
            // Apply and Rotate are absent from the edit actions, so in edit mode these objects can
            // only be cancelled or destructed, never moved or turned.
            return new Sequence
            (
                new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                new AssetDecoratorContinue(this),
                new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                new PrioritySelector
                (
                    new RemoveEventDecorator(this),
                    new DestructingLoopDecorator(this),
                    new DestructedLoopDecorator(this),
                    new EditLoopDecorator(this, new[] { ViewEventAction.Cancel, ViewEventAction.Destruct }),
                    new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
                        new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
                            new OpenOptionAction(this, ViewEventAction.Destruct))),
                    new IsDestructEvent(new DestructItemAction(this))
                )
            );
        }
    }
}
