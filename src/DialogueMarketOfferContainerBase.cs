/*
 * Shows one market offer: it fills the reward containers and charge item containers, switches
 * status objects for the offer's state and publishes time, fee and name placeholders. SetOffer
 * only records the offer and marks the dialogue dirty. The redraw happens in DialogueDirty, which
 * b and C call, and which skips the work when nothing changed. Child containers are loaded at
 * once, or queued through GetDialoguesToInitialize while no view proxy is set yet. Clear destroys
 * spawned instances and empties the caches so the object can be reused for another offer.
 */
using Common.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueMarketOfferContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Each reward container receives the same offer in UpdateRewards.
        /// </summary>
        public ApplicationViewMonoBehaviour.DialogueMarketOfferRewardsContainerBase[] RewardContainers;
        public LifeViewMonoBehaviour.DialogueGenericOfferItemsContainerBase[] ChargeOfferItemsContainers;
        public GameObject Unselected;
        public GameObject OfferOKObject;
        public GameObject OfferNoChargeBalanceObject;
        public GameObject OfferPendingObject;
        private ViewMarketPlaceOfferHolder marketOffer;
        private List<GameObject> chargeDefinitionDialogueInstances = new List<GameObject>();
        private Dictionary<ChargeDefinition, GameObject> dialogueByChargeDefinition = new Dictionary<ChargeDefinition, GameObject>();
        /// <summary>
        /// Starts true so the first redraw always runs.
        /// </summary>
        private bool isDirty = true;

        public override void Load(UnityViewProxy proxy)
        {
            // base.Load runs first so ViewProxy is set before the redraw reached through b reads
            // the model timestamp.
            base.Load(proxy);
            this.OnPreloadCompleted();
            this.b();
        }

        /// <summary>
        /// Spawned charge dialogue objects are destroyed before the lists are emptied, and
        /// base.Clear runs last.
        /// </summary>
        public override void Clear()
        {
            this.marketOffer = null;
            foreach (ApplicationViewMonoBehaviour.DialogueMarketOfferRewardsContainerBase rewardContainer in this.RewardContainers)
            {
                rewardContainer.Clear();
            }
            foreach (GameObject chargeDefinitionDialogueInstance in this.chargeDefinitionDialogueInstances)
            {
                UnityEngine.Object.Destroy(chargeDefinitionDialogueInstance);
            }
            this.chargeDefinitionDialogueInstances.Clear();
            this.dialogueByChargeDefinition.Clear();
            base.Clear();
        }

        public override void b()
        {
            this.DialogueDirty();
            // Labels are reset after the redraw so they pick up the placeholders just set.
            foreach (LifeViewMonoBehaviour.WidgetLabelBase widget in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
            {
                widget.ResetLabel();
            }
            base.b();
        }

        protected override void C()
        {
            this.DialogueDirty();
            this.OnPreloadCompleted();
            base.C();
        }

        internal void SetOffer(ViewMarketPlaceOfferHolder offer)
        {
            // Three cases mark the view dirty: a different offer object, the offer reporting
            // IsDirty itself, or the same offer holding a different OfferEntities reference.
            if (this.marketOffer != offer)
            {
                this.isDirty = true;
            }
            else if (offer != null && offer.IsDirty)
            {
                this.isDirty = true;
            }
            else if (this.marketOffer != null && offer != null && this.marketOffer.OfferEntities != offer.OfferEntities)
            {
                this.isDirty = true;
            }
            foreach (LifeViewMonoBehaviour.ButtonCustomEventBase current in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true))
            {
                current.ObjectParameter = this.marketOffer;
            }
            this.marketOffer = offer;
        }

        private void DialogueDirty()
        {
            // The rebuild is skipped only when the view is clean and a non-dirty offer is set; a
            // null offer always runs through, so the unselected state gets redrawn.
            if (!this.isDirty && this.marketOffer != null && !this.marketOffer.IsDirty)
            {
                return;
            }
            foreach (LifeViewMonoBehaviour.ButtonCustomEventBase current in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true))
            {
                current.ObjectParameter = this.marketOffer;
            }
            this.UpdateRewards();
            this.UpdateChargeDefinition();
            bool isOfferOk = false;
            bool hasNoChargeBalance = false;
            bool isOfferPending = false;
            if (this.marketOffer != null)
            {
                OfferState offerState = this.marketOffer.GetOfferState(base.ViewProxy.ModelProxy.TimeStamp);
                isOfferOk = (OfferState.OK == offerState);
                // Any state other than OK or Pending counts as no charge balance. With no offer
                // all three flags stay false, and only Unselected is shown.
                hasNoChargeBalance = (offerState != OfferState.OK && OfferState.Pending != offerState);
                isOfferPending = (OfferState.Pending == offerState);
            }
            if (null != this.Unselected)
            {
                this.Unselected.SetActive(null == this.marketOffer);
            }
            if (null != this.OfferOKObject)
            {
                this.OfferOKObject.SetActive(isOfferOk);
            }
            if (null != this.OfferNoChargeBalanceObject)
            {
                this.OfferNoChargeBalanceObject.SetActive(hasNoChargeBalance);
            }
            if (null != this.OfferPendingObject)
            {
                this.OfferPendingObject.SetActive(isOfferPending);
            }
            if (this.marketOffer != null)
            {
                Life.Model.I18nPlaceholders localParameters = new Life.Model.I18nPlaceholders(new Life.Model.I18nPlaceholders[0]);
                localParameters.Set(za.bhw.To(), I18nPlaceholderExtensions.ToPlaceholderValue(this.marketOffer, new Func<object, object>(this.GetSecondsUntilFinish)));
                // Takes the fee of the first invoice; Enumerable.First throws if the charge
                // definition has no invoices.
                localParameters.Set(za.bhw.xr(), Enumerable.First(this.marketOffer.GetChargeDefinition().Invoices).TotalFeeAmount);
                localParameters.Set(za.bhw.gF(), I18nPlaceholderExtensions.ToPlaceholderValue(this.marketOffer.LocalizationTag, null));
                this.I18nPlaceholders.Add(new Life.Model.I18nPlaceholders[]
                {
                    localParameters
                });
                // Child dialogues get the same placeholders so their labels can resolve the time,
                // fee and name values.
                foreach (LifeViewMonoBehaviour.DialogueBase dialogue in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(this, true))
                {
                    dialogue.AddI18nPlaceholders(localParameters);
                }
            }
            // Cleared last, so an exception above leaves the view dirty and the next call tries
            // again.
            this.isDirty = false;
        }

        private void UpdateRewards()
        {
            foreach (ApplicationViewMonoBehaviour.DialogueMarketOfferRewardsContainerBase rewardContainer in this.RewardContainers)
            {
                rewardContainer.SetOffer(this.marketOffer);
                // Without a view proxy the container cannot load yet, so it is queued for
                // initialization; otherwise it loads now.
                if (base.GetViewProxy() == null)
                {
                    base.GetDialoguesToInitialize().Add(rewardContainer);
                }
                else
                {
                    rewardContainer.Load(base.ViewProxy);
                }
            }
        }

        private void UpdateChargeDefinition()
        {
            this.dialogueByChargeDefinition.Clear();
            foreach (LifeViewMonoBehaviour.DialogueGenericOfferItemsContainerBase current in this.ChargeOfferItemsContainers)
            {
                // An offer without OfferEntities is shown like no offer, and the containers get
                // null models.
                if (this.marketOffer != null && this.marketOffer.OfferEntities != null)
                {
                    current.SetGeneralOfferItemModels(this.marketOffer.OfferItems);
                    current.Refresh();
                }
                else
                {
                    current.SetGeneralOfferItemModels(null);
                    current.Refresh();
                }

                if (base.GetViewProxy() == null)
                {
                    base.GetDialoguesToInitialize().Add(current);
                }
                else
                {
                    current.Load(base.ViewProxy);
                }

            }
        }

        private object GetSecondsUntilFinish(object offer)
        {
            // The timestamp difference is read as ticks, so 50,000,000 ticks is 5 seconds. The int
            // cast truncates, so 5.9 s shows as 5, and a finish time in the past gives a negative
            // count.
            TimeSpan timeSpan = new TimeSpan((offer as ViewMarketPlaceOfferHolder).DestructTimeFinish - base.ViewProxy.ModelProxy.TimeStamp);
            return (int)timeSpan.TotalSeconds;
        }
    }
}
