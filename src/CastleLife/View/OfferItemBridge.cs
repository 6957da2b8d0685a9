/*
 * Binds one OfferItem to a UI container built from a prefab and refreshes that container whenever
 * the campaign's payment products change. The constructor subscribes to
 * PaymentProductsChangedEvent. AddToParent creates the child object, finds the container component
 * and hands it the offer plus its matching payment product. The change handler repeats that
 * hand-off. Dispose undoes all of this, so it is needed once the bridge is no longer shown.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Maintain;
using Life;
using Life.Model;
using Life.Unity.Utility;
using UnityEngine;

namespace CastleLife.View
{
    public class OfferItemBridge : IDisposable
    {
        private CampaignData campaignData;

        public OfferItem OfferItem { get; private set; }

        public ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase ReferenceOfferItem { get; private set; }

        public OfferItemBridge(CampaignData campaignData, OfferItem offerItem)
        {
            this.campaignData = campaignData;

            this.OfferItem = offerItem;

            // This subscription keeps the bridge reachable from campaignData until Dispose removes
            // it.
            this.campaignData.PaymentProductsChangedEvent += this.PaymentsUpdateHandler;
        }

        public void Dispose()
        {
            this.campaignData.PaymentProductsChangedEvent -= this.PaymentsUpdateHandler;
            if (null != ReferenceOfferItem)
            {
                // Only the object created by AddToParent is destroyed; the caller's parent and
                // prefab are left alone.
                GameObject.Destroy(ReferenceOfferItem.gameObject);
            }

            this.OfferItem = null;
            this.ReferenceOfferItem = null;
        }

        public void AddToParent(GameObject parent, GameObject gameObjectPrefab, string name)
        {
            var gameObject = UnityUIHelper.CreateChild(parent, gameObjectPrefab);
            gameObject.name = name;
            this.ReferenceOfferItem = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueOfferItemContainerBase>(gameObject, true);

            // The product may be null when the storage is null or has no match, so A has to
            // accept a missing product.
            this.ReferenceOfferItem.A(this.OfferItem, this.FindPaymentProductById(this.OfferItem, this.campaignData.PaymentProducts));
        }

        private void PaymentsUpdateHandler(IEnumerable<PaymentProduct> storage, PaymentResult result)
        {
            // Change events raised before AddToParent has run find no container and are ignored.
            if (null != this.ReferenceOfferItem)
            {
                // The product is read again from campaignData.PaymentProducts rather than from the
                // handler's storage argument.
                this.ReferenceOfferItem.A(this.OfferItem, this.FindPaymentProductById(this.OfferItem, this.campaignData.PaymentProducts));
            }
        }

        private PaymentProduct FindPaymentProductById(OfferItem offerItem, IEnumerable<PaymentProduct> paymentProducts)
        {
            if (null != paymentProducts)
            {
                // String.Compare with two arguments is case-sensitive and uses the current
                // culture; the match is taken from whatever FirstOrDefault returns for the offer
                // definition's PaymentIdentifier.
                return paymentProducts.FirstOrDefault(x => 0 == String.Compare(x.PaymentIdentifier, offerItem.Definition.PaymentIdentifier));
            }

            return null;
        }
    }
}
