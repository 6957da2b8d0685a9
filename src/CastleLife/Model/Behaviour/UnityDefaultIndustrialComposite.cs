/*
 * Builds the behaviour tree for industrial buildings. The sequence first passes through sprite and
 * produce-sprite decorators, harvest icons, asset, construction and selection effects. A priority
 * selector then handles removal, construct, destruct, edit, producing, producing-finished and
 * repair loops.
 */
using Common.Tree;
using Common.Tree.Conditions;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultIndustrialComposite : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // The two sprite decorators come ahead of the asset decorator, and the selector has no
            // focus branch. The producing loop differs from the crafting tree's only in its third
            // argument, za.bhw.wL() instead of za.bhw.wK(). The construct loop uses za.bhw.wk(),
            // as the decoration tree does.
            return new Sequence
                (
                    new SpritesDecoratorContinue(this),
                    new ProduceSpritesDecoratorContinue(this),
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new ConstructEffectDecoratorContinue(this),
                    new ConstructedEffectDecoratorContinue(this),
                    new SelectedEffectDecoratorContinue(this, za.bhw.wF()),
                    new PrioritySelector
                                (
                                    new RemoveEventDecorator(this),
                                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wk()),
                                    new DestructingLoopDecorator(this),
                                    new DestructedLoopDecorator(this),
                                    new EditLoopDecorator(this, 
                                        new[] { ViewEventAction.Apply, ViewEventAction.Cancel, 
                                            ViewEventAction.Rotate, ViewEventAction.Destruct }),
                                    new ProducingLoopDecorator(za.bhw.wj(), this, za.bhw.wL()),
                                    new ProducingFinishedLoopDecorator(za.bhw.wj(), this),
                                    new RepairLoopDecorator(this)
                                )
                );
        }
    }
}
