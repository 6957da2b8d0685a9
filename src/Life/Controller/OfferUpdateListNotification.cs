/*
 * Requests the same optional Count and Share change for every listed offer item, where null leaves
 * a value unchanged; Callback then receives the list.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;
    using System;
    using System.Collections.Generic;

    public sealed class OfferUpdateListNotification : CustomControllerNotification<OfferUpdateListNotification>
    {
        public IEnumerable<OfferItem> OfferItems;
        public ushort? Count;
        public float? Share;
        public object Owner;
        public Action<IEnumerable<OfferItem>> Callback;
    }
}
