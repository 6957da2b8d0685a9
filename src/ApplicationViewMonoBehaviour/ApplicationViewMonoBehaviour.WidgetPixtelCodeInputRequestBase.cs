/*
 * Button that, when triggered, only calls the static StartSms on the SMS payment mediator.
 */
using Life.Model;
using Life.Model.Data;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetPixtelCodeInputRequestBase : ButtonTriggerableBase {
		protected WidgetPixtelCodeInputRequestBase() {
		}

		public override void Trigger() {
			CastleLife.View.PixtelSmsPaymentMediator.StartSms();
		}
	}
}
