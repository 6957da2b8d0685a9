/*
 * Lists market offers and forwards a chosen offer to SelectedOfferContainer. UpdateCollection only
 * stores the list and UpdateData only forwards the selection; nothing is redrawn until RefreshList
 * or b runs. Spawned offer containers are tracked in marketOfferDialogueInstances and destroyed by
 * Clear.
 */
using Common.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueMarketOffersBase : LifeViewMonoBehaviour.DialogueBase
    {
        public UIRepositionGrid MarketOffersGrid;
        public ApplicationViewMonoBehaviour.DialogueMarketOfferContainerBase MarketOfferPrefab;
        public ApplicationViewMonoBehaviour.DialogueMarketOfferContainerBase SelectedOfferContainer;
        private IList<ViewMarketPlaceOfferHolder> marketOffers;
        private List<DialogueMarketOfferContainerBase> marketOfferDialogueInstances = new List<DialogueMarketOfferContainerBase>();
        private Dictionary<ViewMarketPlaceOfferHolder, DialogueMarketOfferContainerBase> dialogueByMarketOffer = new Dictionary<ViewMarketPlaceOfferHolder, DialogueMarketOfferContainerBase>();

        protected void Init()
        {
        }

        public override void Load(UnityViewProxy proxy)
        {
            // base.Load comes first so the view proxy is available. The selected container is then
            // queued for initialization rather than loaded directly.
            base.Load(proxy);
            this.ProcessDefinition();
            this.PrepareDialogue();
            if (null != this.SelectedOfferContainer)
            {
                base.GetDialoguesToInitialize().Add(this.SelectedOfferContainer);
            }
            this.b();
        }

        public override void b()
        {
            this.PrepareDialogue();
            // Only labels that pass IsNonLocLabel are reset.
            foreach (LifeViewMonoBehaviour.WidgetLabelBase widget in 
                Enumerable.Where(
                    UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true),
                    new Func<LifeViewMonoBehaviour.WidgetLabelBase, bool>(this.IsNonLocLabel)))
            {
                widget.ResetLabel();
            }

            base.b();
        }

        public override void Clear()
        {
            this.marketOffers = null;
            foreach (DialogueMarketOfferContainerBase current in this.marketOfferDialogueInstances)
            {
                // Each container is cleared before its game object is destroyed, so the charge
                // dialogue objects it spawned are destroyed too.
                current.Clear();
                UnityEngine.Object.Destroy(current.gameObject);
            }
            this.marketOfferDialogueInstances.Clear();
            if (null != this.SelectedOfferContainer)
            {
                // The selected container is cleared, but its object is kept.
                this.SelectedOfferContainer.Clear();
            }
            this.dialogueByMarketOffer.Clear();
            base.Clear();
        }

        protected override void C()
        {
            base.C();
            this.OnPreloadCompleted();
            this.OnPreloadCompleted();
        }

        public void RefreshList()
        {
            this.b();
        }

        public void UpdateCollection(IList<ViewMarketPlaceOfferHolder> offers)
        {
            // Stores the reference only; the list is not copied and no redraw happens.
            this.marketOffers = offers;
        }

        public void UpdateData(ViewMarketPlaceOfferHolder offer)
        {
            if (null != this.SelectedOfferContainer)
            {
                // The offer goes to the selected container, which marks itself dirty if the offer
                // changed. It also goes to every button below this dialogue as its click
                // parameter.
                this.SelectedOfferContainer.SetOffer(offer);
            }
            foreach (LifeViewMonoBehaviour.ButtonCustomEventBase current in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this, true))
            {
                current.ObjectParameter = offer;
            }
        }
    }
}
