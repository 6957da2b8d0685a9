/*
 * Builds the behaviour tree for the goblin main building. After harvest icons, asset, construction
 * and selection effects, a priority selector handles removal, a popup on focus while idle, the
 * construct loop and an edit loop.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;

namespace CastleLife.Model.Behaviour
{
    public class UnityGoblinMainBuildingComposite : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // Edit mode here allows Apply, Cancel and Rotate but not Destruct, and the tree has no
            // destruct loops. Editing can therefore move or turn the building but never destroy
            // it.
            const ViewEventAction additionalRotation = ViewEventAction.Rotate;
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
                                                    new OpenPopupAction(this, za.bhw.Sx(), za.bhw.wN()))),
                                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.we()),
                                    new EditLoopDecorator(this,
                                            new[] {ViewEventAction.Apply, ViewEventAction.Cancel, additionalRotation})
                                )
                );
        }
    }
}
