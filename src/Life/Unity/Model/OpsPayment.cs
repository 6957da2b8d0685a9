// constant holder
namespace Life.Unity.Model
{
    /// <summary>
    /// Three event-name constants, each value equal to its own name.
    /// </summary>
    public static class OpsPayment
    {
        public const string EventInvoicedPayer = "EventInvoicedPayer";
        public const string EventPurchase = "EventPurchase";
        public const string EventTurnedPayer = "EventTurnedPayer";
    }
}
