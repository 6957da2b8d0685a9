/*
 * Carries one offer definition for OfferCreateCommand. Count and Share default to 1 and 1f when
 * left unset, and Callback receives the created item.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;

    public sealed class OfferCreateSingleNotification : CustomControllerNotification<OfferCreateSingleNotification>
    {
        public ushort Count = 1;
        public OfferDefinition Definition;
        public float Share = 1f;
        public object Owner;
        public short LimitOffset;
        public RootItem[] TradeIns;
        public System.Action<OfferItem> Callback;
    }
}
