/*
 * Uses the asset decorator alone as the whole tree, so objects with this behaviour get asset
 * handling but no event, edit or construct branches.
 */
using Common.Tree;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultEmptyComposite : TileObjectCompositeBaseView    
    {
        public override Composite<object> CreateComposite()
        {
            return 
                new AssetDecoratorContinue(this);
        }
    }
}
