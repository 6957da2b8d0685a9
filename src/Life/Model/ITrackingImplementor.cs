namespace Life.Model
{
	public interface ITrackingImplementor
	{
		void IncrementStart(string viewId);
		/// <summary>
		/// IncrementStart takes a view id string, while IncrementCancel takes a long session id.
		/// </summary>
		void IncrementCancel(long sessionIdenfier);
	}

	public interface ITrackingPurchaseImplementor : ITrackingImplementor
	{
		bool IsPreparedSend { get; }
		bool Priority(string sessionIdentifier);
		/// <summary>
		/// amount is a long, and the currency code is passed separately.
		/// </summary>
		void SendPurchase (string sessionIdentifier, string productId, long amount, string currencyCode, string paymentId);
	}
}
