/*
 * Wraps a store: Startup takes a completion callback and a filter over purchase states,
 * merchandise lists and purchases are requested by identifier, and purchase results and
 * verification arrive through events.
 */
using System;
using System.Collections.Generic;

namespace Life.Model
{
	using Controller;

	public interface IPaymentImplementor : IDisposable
	{
		void Startup (Action<Boolean> process, Func<String, PaymentPurchaseState, Boolean> filter);
		
		void PurchaseHistoryRestore (IEnumerable<String> filter);

		void RequestMerchandiseList (IEnumerable<String> items, Action<PaymentResult, IEnumerable<PaymentProduct>> process);

		void RequestPurchase (String identifier, Int32 quantity, String trackingIdentifier);

		event Action<PaymentResult, PaymentVerifyData> PurchaseResult;

		/// <summary>
		/// PurchaseVerification is a Func event, so with several handlers only the last handler's
		/// return value reaches the invoker.
		/// </summary>
		event Func<String, String, String, PaymentVerifyData> PurchaseVerification;

		void Cleanup ();
	}
}
