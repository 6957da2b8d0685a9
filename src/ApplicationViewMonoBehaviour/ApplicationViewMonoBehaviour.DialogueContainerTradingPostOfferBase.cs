/*
 * Fills the charge-invoice container from the current demand offer, or clears it. It then loads
 * the container at once, or queues it until a dialogue parent exists.
 */
using System.Collections.Generic;
using System.Linq;
using static LifeViewMonoBehaviour;

using Life.Model;
using Life.Model.Data;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class DialogueContainerTradingPostOfferBase : DialogueBase {
		void UpdateChargeInvoiceContainer() {
			if( null != demandOfferItem ) {
				// If no invoice is visible, FirstOrDefault yields null, the same as the cleared
				// branch.
				ChargeInvoiceContainer.SetChargeInvoice( demandOfferItem.ScenarioOffer.Invoices.FirstOrDefault( f => f.IsVisible() ) );
				ChargeInvoiceContainer.SetCustomOfferItemModels( new OfferItem[] { demandOfferItem.ScenarioOffer } );
			} else {
				// The casts pick the typed overloads for the null arguments.
				ChargeInvoiceContainer.SetChargeInvoice( ( ChargeDefinition.ChargeInvoice )null );
				ChargeInvoiceContainer.SetCustomOfferItemModels( ( IEnumerable<OfferItem> )null );
			}

			if( null == DialogueParent ) {
				PendingLoadContent.Add( ChargeInvoiceContainer );
			} else {
				ChargeInvoiceContainer.Load( DialogueParent );
			}
		}
	}
}
