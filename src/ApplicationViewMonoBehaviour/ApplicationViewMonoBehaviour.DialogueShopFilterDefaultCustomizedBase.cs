/*
 * Narrows the result of the one-argument Filter, a map from offer items to tag strings, according
 * to which payment mediators the view has. Each of two configured free-offer ids keeps its entry,
 * retagged with PaymentOfferFreeTag, only when its mediator condition holds; otherwise the entry
 * is removed. When the SMS payment mediator is present, a second pass also drops items marked
 * OfferState.RequiresPayment unless their identifier is in the SMS include list.
 */
using System;
using System.Collections.Generic;

using Common.Linq;
using Common.Logging;
using Life.Model;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class DialogueShopFilterDefaultCustomizedBase : DialogueShopFilterDefaultBase {
		public int SponsorPayFreeOfferId;
		public int TapjoyFreeOfferId;
		public string PaymentOfferFreeTag;
		public string[] PixtelSmsIncludesByPaymentIdentifier;

		protected DialogueShopFilterDefaultCustomizedBase() {
		}

		public override Dictionary<OfferItem, string> Filter( IEnumerable<OfferItem> items, ItemManager itemManager ) {
			var dictionary = this.Filter( items );
			var freeOfferRequirementSignString = za.bhw.Sl();
			var sponsorPayEnabled = this.facade.View.HasMediator<CastleLife.View.SponsorPayMediator>();
			var tapjoyEnabled = this.facade.View.HasMediator<CastleLife.View.TapjoyMediator>();
			// This is false whenever the first checked mediator is present, so at most one of the
			// two free offers can keep its tag.
			var tapjoyFreeOfferReady = false == sponsorPayEnabled && za.bhw.Sl().Equals( freeOfferRequirementSignString );
			// Keys are copied to an array because entries are replaced or removed inside the loop,
			// which would break enumeration of the live key collection.
			foreach( var content in dictionary.Keys.ToArray() ) {
				if( SponsorPayFreeOfferId == content.e().X ) {
					if( true == sponsorPayEnabled && false == tapjoyFreeOfferReady ) {
						dictionary[ content ] = PaymentOfferFreeTag;
					} else {
						dictionary.Remove( content );
					}
				} else if( TapjoyFreeOfferId == content.e().X ) {
					if( true == tapjoyEnabled && tapjoyFreeOfferReady == true ) {
						dictionary[ content ] = PaymentOfferFreeTag;
					} else {
						dictionary.Remove( content );
					}
				}
			}

			if( facade.View.HasMediator<CastleLife.View.PixtelSmsPaymentMediator>() ) {
				var reFilteredDictionary = new Dictionary<OfferItem, string>();
				foreach( var kvp in dictionary ) {
					if( ( OfferState.RequiresPayment != kvp.Key.B() ) || ( PixtelSmsIncludesByPaymentIdentifier.Contains( kvp.Key.e().bC ) ) ) {
						reFilteredDictionary.Add( kvp.Key, kvp.Value );
					}
				}
				return reFilteredDictionary;
			}

			return dictionary;
		}
	}
}
