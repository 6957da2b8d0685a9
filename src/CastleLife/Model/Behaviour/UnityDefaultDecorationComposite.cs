/*
 * Builds the behaviour tree for decorations. Harvest icons, asset and construction effects come
 * first in the sequence, then a priority selector handles removal, the construct and destruct
 * loops and an edit loop.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultDecorationComposite : TileObjectCompositeBaseView
    {
        public override Composite<object> CreateComposite()
        {
            // The tree has no selection effect and no Focused branch, so a focus event finds
            // nothing to run here. The edit loop accepts Apply, Cancel, Rotate and Destruct.
            return new Sequence
                (
                    new IconsLoopHarvestDecoratorContinue(this, za.bhw.wd()),
                    new AssetDecoratorContinue(this),
                    new ConstructEffectDecoratorContinue(this),
                    new ConstructedEffectDecoratorContinue(this),
                    new PrioritySelector
                                (
                                    new RemoveEventDecorator(this),
                                    new ConstructLoopDecorator(this, za.bhw.SW(), za.bhw.wk()),
                                    new DestructingLoopDecorator(this),
                                    new DestructedLoopDecorator(this),
                                    new EditLoopDecorator(this, 
                                            new[] {ViewEventAction.Apply, ViewEventAction.Cancel, 
                                            ViewEventAction.Rotate, ViewEventAction.Destruct})
                                )
                );
        }
    }
}
