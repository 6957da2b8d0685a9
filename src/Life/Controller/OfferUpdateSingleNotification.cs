/*
 * Requests an optional Count and Share change for one offer item, where null leaves a value
 * unchanged; Callback then receives the item.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;
    using System;

    public sealed class OfferUpdateSingleNotification : CustomControllerNotification<OfferUpdateSingleNotification>
    {
        public OfferItem OfferItem;
        public ushort? Count;
        public float? Share;
        public object Owner;
        public Action<OfferItem> Callback;
    }
}
