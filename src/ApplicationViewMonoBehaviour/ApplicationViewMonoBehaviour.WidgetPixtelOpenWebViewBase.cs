/*
 * Button that, when triggered, passes its inspector-set WebViewType to the static setter on the
 * SMS payment mediator.
 */
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetPixtelOpenWebViewBase : ButtonTriggerableBase {
		public UnityPixtelSmsPayment.WebViewType WebViewType;

		protected WidgetPixtelOpenWebViewBase() {
		}

		public override void Trigger() {
			CastleLife.View.PixtelSmsPaymentMediator.SetPixtelWebViewType( WebViewType );
		}
	}
}
