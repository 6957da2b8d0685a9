/*
 * Builds the behaviour tree for the default main building. After harvest icons, asset and
 * selection effect, a priority selector handles removal, idle events and the construct loop. The
 * tree has no edit or destruct loop, so it offers no way to edit or tear the building down.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultMainBuildingComposite : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // While idle, a Focused event opens a popup. A ViewStateChanged event whose previous
            // state was Constructing shows a one-shot icon at zero offset, centred top front,
            // marking the move out of construction. Other idle events fall through to the
            // construct loop.
            return new Sequence
                (
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                    new PrioritySelector
                                (
                                    new RemoveEventDecorator(this),
                                    new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
                                        new PrioritySelector
                                            (
                                                new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
                                                    new OpenPopupAction(this, za.bhw.Sx(), za.bhw.wl())),
                                                new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.ViewStateChanged,
                                                    new IsPreviousViewStateDecorator(TileObjectViewState.Constructing,
                                                        new OneShotIngameIconAction(this, za.bhw.wM(), Common.Math.Vector3F.Zero, IngameIconAlignment.CenteredTopFront)))
                                            )
                                        ),
                                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wm())
                                )
                );
        }
    }
}
