/*
 * Builds the behaviour tree shared by building sites; the concrete subclasses differ only in which
 * edit actions they allow. CreateComposite in the abstract base lays out a sequence of
 * continue-style decorators for icons, asset, construction and selection effects and construction
 * sprites. It then adds a priority selector for removal, focus-driven offers, layer and sprite
 * switching on load, the construct and destruct loops, and last the edit loop. GetEditActions is
 * called while the tree is built, so the subclass's choice is fixed into that tree's edit loop.
 * The private IconsSelector picks the in-game icon and its vertical offset while idle.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;
using SmoothMoves;
using UnityEngine;

namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// Building-site variant with full editing: its edit loop accepts Apply, Cancel, Rotate and
    /// Destruct.
    /// </summary>
    public class UnityDefaultBuildingSiteComposite : UnityDefaultBuildingSiteBaseComposite
    {
        protected override ViewEventAction[] GetEditActions()
        {
            // A new array is built on every call, so each tree's edit loop gets its own array.
            return new[] { ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct };
        }
    }

    /// <summary>
    /// Holds the tree layout common to all building sites; a subclass only supplies GetEditActions,
    /// whose result feeds the edit loop at the end of the selector.
    /// </summary>
    public abstract class UnityDefaultBuildingSiteBaseComposite : TileObjectCompositeBaseView
    {
        /// <summary>
        /// Assembles a fresh tree on each call. IconsSelector sits behind
        /// IsRepresentationLoadedOrViewStateChangedEventDecorator, so the idle icon is re-chosen
        /// when the representation loads or the view state changes. It is wrapped in
        /// DecoratorContinue and placed in the sequence ahead of the main selector.
        /// </summary>
        public override Composite<object> CreateComposite()
        {
            // When focused while Idle, the site creates offer items of family OfferConstruct. When
            // the offer-created notification arrives for this parent: with no bailment charges,
            // one of two advanced popups opens depending on the asset name; an offer in state OK
            // is executed; otherwise a deficiencies prompt opens. After the representation loads,
            // Constructing enables the layer objects from za.bhw.iG() and hides the tagged sprites
            // from za.bhw.Sx(); any other state does the reverse.
            return new Sequence
                (
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new ConstructEffectDecoratorContinue(this),
                    new ConstructedEffectDecoratorContinue(this),
                    new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                    new ConstructingSpritesDecoratorContinue(this),
                    new DecoratorContinue(new IsRepresentationLoadedOrViewStateChangedEventDecorator(new IconsSelector(this, null))),
                    new PrioritySelector
                        (
                            new RemoveEventDecorator(this),
                            new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
                                new PrioritySelector
                                    (
                                      new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
                                            new CreateOfferItemsWithFamilyAction(this, Family.OfferConstruct)),
                                      new IsOfferCreatedNotificationDecorator(
                                            new IsCreatedOfferItemsParentDecorator(this,
                                                new PrioritySelector
                                                (
                                                    new HaveCreatedOfferItemsNoBailmentChargesDecorator
                                                    (
                                                        new PrioritySelector
                                                            (
                                                            new IsAssetNameDecorator(this, new[] { za.bhw.wf() },
                                                                    new OpenPopupAdvancedAction(this, za.bhw.Sz(), za.bhw.wG(),
                                                                        string.Empty, za.bhw.wg())),
                                                            new OpenPopupAdvancedAction(this, za.bhw.Sz(), za.bhw.wH(),
                                                                    string.Empty, za.bhw.wg())
                                                        )
                                                    ),
                                                    new IsCreatedOfferStateDecorator(OfferState.OK, new ExecuteCreatedOfferItemAction(this)),
                                                    new OpenDeficienciesPromptAction(this, za.bhw.sw(), za.bhw.sX())
                                                )
                                            )
                                        )
                                    )
                                ),
                            new IsRepresentationLoadedEventDecorator
                                (
                                    new PrioritySelector
                                        (
                                            new IsCurrentViewStateDecorator(this, TileObjectViewState.Constructing,
                                                new Sequence
                                                (
                                                    new EnableLayerObjectsAction(this, za.bhw.iG(), true),
                                                    new EnableTaggedSpritesAction(this, za.bhw.Sx(), false)
                                                )
                                            ),
                                            new Sequence
                                                (
                                                    new EnableLayerObjectsAction(this, za.bhw.iG(), false),
                                                    new EnableTaggedSpritesAction(this, za.bhw.Sx(), true)
                                                )
                                        )
                                ),
                            new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wh()),
                            new DestructingLoopDecorator(this),
                            new DestructedLoopDecorator(this),
                            new EditLoopDecorator(this, GetEditActions())
                        )
                );
        }

        /// <summary>
        /// Called from CreateComposite during tree building; an empty array, as the static subclass
        /// returns, still adds an edit loop but lists no actions for it.
        /// </summary>
        protected abstract ViewEventAction[] GetEditActions();


        /// <summary>
        /// Chooses the idle icon. With no building-site offers, it shows the za.bhw.ym() icon
        /// offset down by 1.15 for definition 8714, 1.4 for 8736 and 1.8 otherwise. With at least
        /// one upgrade-from item, it shows za.bhw.yN() at -1.8. Anything else shows za.bhw.yn() at
        /// -1.8 for definition 8729 or -0.9 otherwise. Example: definition 8736 with no offers gets
        /// (0, -1.4, 0).
        /// </summary>
        private class IconsSelector : PrioritySelector
        {
            public IconsSelector(TileObjectCompositeBaseView model, object[] args) : base
            (
                new IsCurrentViewStateDecorator(model, TileObjectViewState.Idle,
                    new PrioritySelector
                    (
                        new HasNoneBuildingSiteOffersDecorator(model,
                            new PrioritySelector
                            (
                                new IsDefinitionId(model, 8714u,
                                    new SetIngameIconAction(model, za.bhw.ym(),
                                        new Common.Math.Vector3F(0, -1.15f, 0))),
                                new IsDefinitionId(model, 8736u,
                                    new SetIngameIconAction(model, za.bhw.ym(),
                                        new Common.Math.Vector3F(0, -1.4f, 0))),
                                new SetIngameIconAction(model, za.bhw.ym(),
                                    new Common.Math.Vector3F(0, -1.8f, 0))
                            )
                        ),
                        new HasUpgradeFromItemsMinDecorator(model, 1,
                            new SetIngameIconAction(model, za.bhw.yN(),
                                new Common.Math.Vector3F(0, -1.8f, 0))),
                        new PrioritySelector
                        (
                            new IsDefinitionId(model, 8729u,
                                new SetIngameIconAction(model, za.bhw.yn(), new Common.Math.Vector3F(0, -1.8f, 0))),
                            new SetIngameIconAction(model, za.bhw.yn(), new Common.Math.Vector3F(0, -0.9f, 0))
                        )
                    )
                )
            )
            {
            }
        }
    }
}
