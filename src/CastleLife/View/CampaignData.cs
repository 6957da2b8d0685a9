using System;
using System.Collections.Generic;
using Life.Model;

namespace CastleLife.View
{
	/// <summary>
	/// Campaign data.
	/// </summary>
	public class CampaignData : IDisposable
	{
		#region Properties
		/// <summary>
		/// Gets or sets the user campaign item.
		/// </summary>
		/// <value>The user campaign item.</value>
		public CampaignItem	Campaign {get; private set;}
		/// <summary>
		/// Gets or sets the remaining campaign offers.
		/// </summary>
		/// <value>The remaining campaign offers.</value>
		public IEnumerable<OfferItem>	Offers {get; private set;}
		/// <summary>
		/// Gets or sets the payment products for the <see cref="Campaign"/> and <see cref="Offers"/>.
		/// </summary>
		/// <value>The payment products.</value>
		public IEnumerable<PaymentProduct>	PaymentProducts {get; private set;}
		/// <summary>
		/// Gets or sets the result from updating the payment products.
		/// </summary>
		/// <value>The result from updating the payment products.</value>
		public PaymentResult	PaymentResult {get; private set;}
		#endregion
		#region Events
		/// <summary>
		/// Occurs when the <see cref="PaymentProducts"/> got changed.
		/// </summary>
		public event Action<IEnumerable<PaymentProduct>, PaymentResult>	PaymentProductsChangedEvent;
		#endregion
		#region Life time management
		/// <summary>
		/// Initializes a new instance of the <see cref="CastleLife.View.CampaignData"/> class.
		/// </summary>
		/// <param name="campaign">The campaign item.</param>
		/// <param name="offers">The offers.</param>
		public CampaignData(CampaignItem campaign, IEnumerable<OfferItem> offers)
		{
			// The collections are stored as references, not copied.
			Campaign = campaign;
			Offers = offers;
		}
		/// <summary>
		/// Releases all resource used by the <see cref="CastleLife.View.CampaignData"/> object.
		/// </summary>
		public void Dispose()
		{
			// Clears only Campaign and Offers; PaymentProducts, PaymentResult and the event
			// subscribers are kept.
			Campaign = null;
			Offers = null;
		}
		#endregion
		#region Data access
		/// <summary>
		/// Sets the updated campaign offers.
		/// </summary>
		/// <param name="offers">The offers.</param>
		public void SetOffers(IEnumerable<OfferItem> offers)
		{
			Offers = offers;
		}
		/// <summary>
		/// Sets the updated payment products.
		/// </summary>
		/// <param name="paymentProducts">The payment products.</param>
		/// <param name="result">The result from the update.</param>
		public void SetPaymentProducts(IEnumerable<PaymentProduct> paymentProducts, PaymentResult result)
		{
			// The properties are assigned before the event fires, so handlers that read them see
			// the new values.
			PaymentProducts = paymentProducts;
			PaymentResult = result;
			
			// payment products changed event
			if (null != PaymentProductsChangedEvent)
			{
				PaymentProductsChangedEvent(paymentProducts, result);
			}
		}
		/// <summary>
		/// Returns Campaign.ExpireTime minus currentTicks in the same units, clamped at 0 once the
		/// campaign has expired. Campaign must not be null, so this must not be called after
		/// Dispose.
		/// </summary>
		public long GetRemainingSeconds(long currentTicks)
		{
			return Math.Max(0, Campaign.ExpiredTime - currentTicks);
		}
		#endregion
	}
}
