using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// The shop overview window's script: once its categories are shown, it reports the window's content loaded.
    /// </summary>
    public class DialogueShopOverview : DialogueShopOverviewBase
    {
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);
            this.e();
            this.E();
        }
    }
}
