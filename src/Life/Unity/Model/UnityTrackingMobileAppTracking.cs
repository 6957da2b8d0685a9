/*
 * Reports sessions, actions and purchases through MATBinding, optionally renaming event ids to
 * numeric ids from a caller-supplied map. TrackContactId and TrackLevel only store values. Those
 * values are attached to a purchase only when verifyPurchases is on; in that case
 * TrackBalanceChangedEvent sends an itemised purchase with signature and receipt data, and
 * otherwise it sends a revenue-only action. verifyPurchases also drives PurchasesTrackingEnabled.
 */
using System;
using System.Collections.Generic;
using Life.Model;

namespace Life.Unity.Model
{
    public sealed class UnityTrackingMobileAppTracking : ITrackingPurchaseImplementor, ITrackingImplementor
    {
        readonly bool verifyPurchases;

        public UnityTrackingMobileAppTracking(string appId, string key, string advertiserId, bool verifyPurchases = false)
        {
            MATBinding.Init(appId, key);
            MATBinding.SetSiteId(advertiserId);

            this.verifyPurchases = verifyPurchases;
        }

        #region Event mapping

        /// <summary>
        /// Starts empty, so every event id is sent unchanged until SetEventMapping is called.
        /// </summary>
        private Dictionary<string, int> eventMapping = new Dictionary<string, int>();

        public void SetEventMapping(Dictionary<string, int> mapping)
        {
            if (mapping == null)
            {
                throw new ArgumentNullException(nameof(mapping));
            }

            // The caller's dictionary is kept by reference, so later changes to it affect the
            // mapping.
            eventMapping = mapping;
        }

        private string contactId;
        private long level;

        public void TrackContactId(string id)
        {
            contactId = id;
        }

        public void TrackLevel(long level)
        {
            this.level = level;
        }

        #endregion

        public void TrackContactIdentifier(string id)
        {
            MATBinding.SetEventAttribute1(id);
        }

        public void TrackMeasureSession()
        {
            MATBinding.MeasureSession();
        }

        /// <summary>
        /// The id is mapped first; a non-null refId picks the call that carries a reference id.
        /// </summary>
        public void TrackMeasureAction(string id, string refId = null)
        {
            id = GetMappedEvent(id);

            if (refId != null)
            {
                MATBinding.MeasureActionWithRefId(id, refId);
            }
            else
            {
                MATBinding.MeasureAction(id);
            }
        }

        public void TrackMeasureActionAuthorized()
        {
            TrackMeasureAction(OpsAuthorization.EventAuthorized);
        }

        public void TrackMeasureActionRegistered(long id, string refId = null)
        {
            // The numeric id is set as event attribute 1 before the registration action is
            // measured.
            TrackContactIdentifier(id.ToString());
            TrackMeasureAction(OpsAuthorization.EventRegistered, refId);
        }

        private void TrackMeasurementPurchase(PaymentPurchaseState state, double revenue = 0.0, string currencyCode = "USD", string refId = null)
        {
            if (state == PaymentPurchaseState.Purchased)
            {
                string measureId = GetMappedEvent(OpsPayment.EventPurchase);

                MATBinding.MeasureActionWithRevenue(measureId, revenue, currencyCode, refId ?? string.Empty);
            }
        }

        /// <summary>
        /// Sends one item with quantity 1 at the given revenue, tagged with the stored contact id
        /// and level; both are also set as event attributes. Until TrackContactId or TrackLevel is
        /// called, these are null and "0". The state enum is passed as its int value.
        /// </summary>
        private void TrackMeasurementPurchase(PaymentPurchaseState state, double revenue = 0.0,
            string currencyCode = "USD", string skuId = null, string signature = null, string receiptData = null)
        {
            var item = new MATItem
            {
                name = skuId, unitPrice = revenue, quantity = 1, attribute1 = contactId, 
                attribute2 = level.ToString(), revenue = revenue
            };
            
            var items = new[] { item };

            MATBinding.SetEventAttribute1(contactId);
            MATBinding.SetEventAttribute2(level.ToString());
            var measureId = GetMappedEvent(OpsPayment.EventPurchase);

            MATBinding.MeasureActionWithEventItems(measureId, items, items.Length, null, 0, currencyCode, (int)state,
                signature, receiptData);
        }

        string GetMappedEvent(string id)
        {
            int mappedId;
            // An id found in the map is replaced by its number as text, so an id mapped to 42 is
            // sent as "42"; ids not in the map pass through.
            if (eventMapping.TryGetValue(id, out mappedId))
            {
                id = mappedId.ToString();
            }

            return id;
        }

        #region ITrackingPurchaseImplementor

        public bool HasEventTracking(string eventId)
        {
            return true;
        }

        public void TrackBalanceChangedEvent(string accountType, string eventId, long diff, string message,
            string requsetId)
        {
            // diff is scaled by 0.000001, so 2990000 becomes 2.99 revenue, and eventId is passed
            // as the currency code. The four-argument call binds to the first overload, which
            // sends no item details. The six-argument call maps accountType, message and requsetId
            // to sku, signature and receipt data.
            double revenue = diff*0.000001;
            if (!verifyPurchases)
            {
                TrackMeasurementPurchase(PaymentPurchaseState.Purchased, revenue, eventId, null);
            }
            else
            {
                TrackMeasurementPurchase(PaymentPurchaseState.Purchased, revenue, eventId, accountType, message, requsetId);
            }
        }

        public bool PurchasesTrackingEnabled { get { return verifyPurchases; } }

        #endregion
    }
}
