namespace Life.Model
{
	public interface ITrackingImplementor
	{
		void TrackContactId(string viewId);
		/// <summary>
		/// TrackContactId takes an id string, while TrackLevel takes a long.
		/// </summary>
		void TrackLevel(long sessionIdenfier);
	}

	public interface ITrackingPurchaseImplementor : ITrackingImplementor
	{
		bool PurchasesTrackingEnabled { get; }
		bool HasEventTracking(string sessionIdentifier);
		/// <summary>
		/// amount is a long, and the currency code is passed separately.
		/// </summary>
		void TrackBalanceChangedEvent (string sessionIdentifier, string productId, long amount, string currencyCode, string paymentId);
	}
}
