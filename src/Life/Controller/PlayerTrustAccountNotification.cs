/*
 * Declares the three notification payloads the trust-account command dispatches on; each carries
 * the root item to act on, and the store notification also carries the invoices to book as loans.
 */
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;
using static Life.Model.ChargeDefinition;

namespace Life.Controller
{
    public sealed class PlayerTrustAccountStoreNotification : global::Common.Mvc.CustomControllerNotification<PlayerTrustAccountStoreNotification>
    {
        public IEnumerable<ChargeInvoice> Invoices;
        public RootItem ParentItem;
    }

    /// <summary>
    /// 清空账户信息通知
    /// </summary>
    public sealed class PlayerTrustAccountClearNotification : global::Common.Mvc.CustomControllerNotification<PlayerTrustAccountClearNotification>
    {
        public RootItem ParentItem;
    }

    public sealed class PlayerTrustAccountDebitNotification : global::Common.Mvc.CustomControllerNotification<PlayerTrustAccountDebitNotification>
    {
        public RootItem ParentItem;
    }
}
