/*
 * Carries offer definitions, owner, limit offset and trade-ins for OfferCreateCommand; Callback,
 * if set, receives the created items.
 */
namespace Life.Controller
{
    using Common.Mvc;
    using Life.Model;
    using System;
    using System.Collections.Generic;

    public sealed class OfferCreateListNotification : CustomControllerNotification<OfferCreateListNotification>
    {
        public ICollection<OfferDefinition> Definitions;
        public object Owner;
        public short LimitOffset;
        public RootItem[] TradeIns;
        public Action<ICollection<OfferItem>> Callback;
    }
}
