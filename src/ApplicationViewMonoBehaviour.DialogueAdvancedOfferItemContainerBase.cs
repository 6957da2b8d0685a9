/*
 * Manages a dialogue that lays out reward and charge-invoice entries from two template objects. On
 * load it remembers each template's parent and hides the templates. It then refreshes
 * placeholders, first from the stored offer and payment product when an offer is present.
 * Instances are held in two lists. When the component is disabled, B() is called on each instance,
 * its GameObject is destroyed, and both lists are emptied.
 */
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueAdvancedOfferItemContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// The prefab of the reward item.
        /// </summary>
        public LifeViewMonoBehaviour.DialogueContainerRewardBase RewardItemPrefab;
        /// <summary>
        /// The prefab of the charge invoice item.
        /// </summary>
        public LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase ChargeInvoicePrefab;

        /// <summary>
        /// Parents of the two templates, captured on the first Load that finds the template; the
        /// null checks keep later Loads from overwriting them.
        /// </summary>
        private Transform rewardPrefabParentTransform;
        private Transform chargePrefabParentTransform;
        private Life.Model.OfferItem offerItem;
        private Life.Model.PaymentProduct paymentProduct;

        /// <summary>
        /// Live copies of the templates; Clean empties both lists, so a later enable starts with
        /// none.
        /// </summary>
        private List<LifeViewMonoBehaviour.DialogueContainerRewardBase> rewardPrefabInstances = new List<LifeViewMonoBehaviour.DialogueContainerRewardBase>();
        private List<LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase> chargePrefabInstances = new List<LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase>();

        protected DialogueAdvancedOfferItemContainerBase()
        {
        }
        #region View framework

        public override void Load(Life.Unity.Model.UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);

            if (null == rewardPrefabParentTransform && null != RewardItemPrefab)
            {
                rewardPrefabParentTransform = RewardItemPrefab.transform.parent;
                // The template stays in the hierarchy only as a source, so it is hidden after its
                // parent has been read.
                UnityUIHelper.HidePrefabs(RewardItemPrefab.gameObject);
            }

            if (null == chargePrefabParentTransform && null != ChargeInvoicePrefab)
            {
                chargePrefabParentTransform = ChargeInvoicePrefab.transform.parent;
                UnityUIHelper.HidePrefabs(ChargeInvoicePrefab.gameObject);
            }

            // Offer-specific placeholders are applied before the general refresh, and only when an
            // offer has been stored.
            DefinePlaceholders();
            UpdatePlaceholders();
        }

        /// <summary>
        /// Sets the offer's placeholders once an offer is set; UpdatePlaceholders then refreshes the labels.
        /// </summary>
        private void DefinePlaceholders()
        {
            if (null != offerItem)
            {
                UpdatePlaceholders(offerItem, paymentProduct);
            }
        }

        public override void Clear()
        {
            base.Clear();
        }

        protected override void OnDisable()
        {
            // Clean runs before the base OnDisable, so the instances are already gone when the
            // base class does its own disable work.
            Clean();
            base.OnDisable();
        }

        private void Clean()
        {
            // B() is called on each instance before its GameObject is destroyed.
            foreach (var rewardPrefabInstance in rewardPrefabInstances)
            {
                rewardPrefabInstance.B();
                Object.Destroy(rewardPrefabInstance.gameObject);
            }
            rewardPrefabInstances.Clear();
            foreach (var chargePrefabInstance in chargePrefabInstances)
            {
                chargePrefabInstance.B();
                Object.Destroy(chargePrefabInstance.gameObject);
            }
            chargePrefabInstances.Clear();
        }

        #endregion
    }
}
