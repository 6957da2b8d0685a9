/*
 * Button that looks for a shop offer container on its parent object and passes that container's
 * PaymentProduct to the SMS payment mediator; if none is found, it does nothing.
 */
using Life.Model;
using Life.Model.Data;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetPixtelOpenPurchaseBase : ButtonTriggerableBase {
		protected WidgetPixtelOpenPurchaseBase() {
		}

		public override void Trigger() {
			var dialogue = transform.parent.gameObject.FindComponent<DialogueShopOfferContainerBase>( true );
			if( null != dialogue ) {
				CastleLife.View.PixtelSmsPaymentMediator.OpenPendingServerDialogue( dialogue.PaymentProduct );
			}
		}
	}
}
