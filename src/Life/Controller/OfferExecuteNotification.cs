/*
 * Names the offer item to book and its owner. Callback receives Execute's booked flag and items,
 * and is skipped when Execute throws.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;
    using System;
    using System.Collections.Generic;

    public sealed class OfferExecuteNotification : CustomControllerNotification<OfferExecuteNotification>
    {
        public OfferItem OfferItem;
        public Action<bool, IList<RootItem>> Callback;
        public object Owner;
    }
}
