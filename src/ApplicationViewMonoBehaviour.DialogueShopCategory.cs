using System;
using Life.Unity.Model;

public partial class ApplicationViewMonoBehaviour
{
    /// <summary>
    /// The shop category window's script: once its offers are set up, it loads their containers and reports the
    /// window's content loaded.
    /// </summary>
    public class DialogueShopCategory : DialogueShopCategoryBase
    {
        public override event EventHandler<EventArgs> OnCategoryChanged;

        public override void A(UnityViewProxy view)
        {
            base.A(view);
            this.e();
            this.E();
        }
    }
}
