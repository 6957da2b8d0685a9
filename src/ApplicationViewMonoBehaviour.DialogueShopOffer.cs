using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// The shop purchase window's script: once its charges are listed, it loads them and reports the window's content
    /// loaded.
    /// </summary>
    public class DialogueShopOffer : DialogueShopOfferDefaultBase
    {
        public override void Load(UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);
            this.e();
            this.E();
        }
    }

    /// <summary>
    /// The purchase window's script for a tile object's offer: reports the window's content loaded as the one above.
    /// </summary>
    public class DialogueShopOfferTileObject : DialogueShopOfferTileObjectBase
    {
        public override void Load(UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);
            this.e();
            this.E();
        }
    }

    /// <summary>
    /// A charge row's script in the shop purchase window: reports its content loaded once it shows its charge.
    /// </summary>
    public class DialogueShopChargeContainer : DialogueShopChargeContainerBase
    {
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);
            this.E();
        }
    }
}
