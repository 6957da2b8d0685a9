using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// The shop category window's script: once its offers are shown, it loads their containers and reports the window's
    /// content loaded.
    /// </summary>
    public class DialogueShopCategory : DialogueShopCategorySingleBase
    {
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);
            this.e();
            this.E();
        }
    }
}
