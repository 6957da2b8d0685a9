/*
 * HUD dialogue base whose A runs base.A and then calls e and F.
 */
using Life.Unity.Model;
using Life.Unity.Utility;

public partial class ApplicationViewMonoBehaviour {
    public abstract class DialogueHudBase : LifeViewMonoBehaviour.DialogueBase {
        public override void A(UnityViewProxy view) {
            base.A(view);

            e();
            F();
        }
    }
}
