using System;
using System.Collections.Generic;

namespace Life.Model
{
	using Controller;

	/// <summary>
	/// Disposable; dispose it once payments are no longer used.
	/// </summary>
	public interface IPaymentImplementor : IDisposable
	{
		void Acknowledge (Action<Boolean> process, Func<String, PaymentPurchaseState, Boolean> filter);
		
		void Clearance (IEnumerable<String> filter);

		void Query (IEnumerable<String> items, Action<PaymentResult, IEnumerable<PaymentProduct>> process);

		void Issue (String identifier, Int32 quantity, String trackingIdentifier);

		event Action<PaymentResult, PaymentVerifyData> ReceivedPurchase;

		/// <summary>
		/// This is a Func event, so with several handlers only the last handler's result is
		/// returned.
		/// </summary>
		event Func<String, String, String, PaymentVerifyData> VerifyPurchase;

		void PreloadSortiment ();
	}
}
