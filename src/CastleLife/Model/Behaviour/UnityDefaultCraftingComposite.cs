/*
 * Builds the behaviour tree for crafting buildings. A leading DecoratorContinue reacts to events:
 * on a view-state change or once the representation loads, it switches the layer objects from
 * za.bhw.iG() on or off by producing and constructing state. When producing has finished, a focus
 * shows a one-shot icon. The sequence then passes through crafting icons, asset, construction and
 * selection effects. Last comes a priority selector that tries the crafting idle loop first, then
 * removal, construct, destruct, edit, producing, producing-finished and repair loops.
 */
using Common.Tree;
using Common.Tree.Conditions;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;
using IsRepresentationLoadedEventDecorator = Life.Unity.Model.Behaviour.GeneralComposites.IsRepresentationLoadedEventDecorator;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultCraftingComposite : TileObjectCompositeBaseView
    {
        /// <summary>
        /// The view-state-changed branch and the representation-loaded branch make the same layer
        /// decision. This keeps the layer objects matching the state whether the change comes
        /// before or after the asset has loaded. Only the view-state branch also plays construction
        /// audio.
        /// </summary>
        public override Composite<object> CreateComposite()
        {
            // Producing turns the layer objects on. Otherwise Constructing lets
            // HasConstructAssetChoice choose between on and off; in the view-state branch it then
            // plays the za.bhw.wI() audio group if upgrading or za.bhw.wi() if not. Any other
            // state turns the layers off. Because the Constructing branch is a sequence, the audio
            // follows only once the construct-asset choice has succeeded.
            return new Sequence
            (
                new DecoratorContinue(new PrioritySelector
                (
                    new IsBehaviourTreeEventDecorator
                    (
                        new IsEventOfTypeDecorator
                        (
                            TileObjectBehaviourTreeEventType.ViewStateChanged,
                            new PrioritySelector
                            (
                                new IsProducingDecorator(this,
                                    new EnableLayerObjectsAction(this, za.bhw.iG(), true)),
                                new IsCurrentViewStateDecorator(this, TileObjectViewState.Constructing,
                                        new Sequence
                                        (
                                            new HasConstructAssetChoice
                                            (
                                                this,
                                                new EnableLayerObjectsAction(this, za.bhw.iG(), true),
                                                new EnableLayerObjectsAction(this, za.bhw.iG(), false)
                                            ),
                                            new PrioritySelector
                                                (
                                                    new IsUpgradingDecorator(this,
                                                        new AudioPlayGroupAction(za.bhw.wI(), this)),
                                                    new AudioPlayGroupAction(za.bhw.wi(), this)
                                                )
                                        )
                                    ),
                                    new EnableLayerObjectsAction(this, za.bhw.iG(), false)
                            )
                        )
                    ),
                    new IsRepresentationLoadedEventDecorator
                    (
                        new PrioritySelector
                        (
                            new IsProducingDecorator(this,
                                new EnableLayerObjectsAction(this, za.bhw.iG(), true)),
                            new IsCurrentViewStateDecorator(this, TileObjectViewState.Constructing,
                                new HasConstructAssetChoice
                                (
                                    this,
                                    new EnableLayerObjectsAction(this, za.bhw.iG(), true),
                                    new EnableLayerObjectsAction(this, za.bhw.iG(), false)
                                )
                            ),
                            new EnableLayerObjectsAction(this, za.bhw.iG(), false)
                        )
                    ),
                    new IsProducingFinishedCondition(this,
                        new PrioritySelector
                        (
                            new IsEventOfTypeDecorator
                            (
                                TileObjectBehaviourTreeEventType.Focused,
                                new OneShotIngameIconAction(this, za.bhw.wJ(),
                                    Common.Math.Vector3F.Zero, IngameIconAlignment.CenteredTopFront)
                            )
                        )
                    )
                )),
                new IconsLoopCraftingDecoratorContinue(this),
                new AssetDecoratorContinue(this),
                new ConstructEffectDecoratorContinue(this),
                new ConstructedEffectDecoratorContinue(this),
                new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                new PrioritySelector
                (
                    new CraftingIdleLoopDecorator(this),
                    new RemoveEventDecorator(this),
                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wh()),
                    new DestructingLoopDecorator(this),
                    new DestructedLoopDecorator(this),
                    new EditLoopDecorator(this,
                        new[] { ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct }),
                    new ProducingLoopDecorator(za.bhw.wj(), this, za.bhw.wK()),
                    new ProducingFinishedLoopDecorator(za.bhw.wj(), this),
                    new RepairLoopDecorator(this)
                )
            );
        }
    }
}
