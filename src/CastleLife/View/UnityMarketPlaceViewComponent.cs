/*
 * Loads a market place dialogue asset and keeps its offer list and open state in step with that
 * dialogue. Data always stores the list, but pushes it to the dialogue only when loading is
 * complete and the view is open. Open pushes the stored list again. Loading has two stages:
 * OnLoadComplete activates the window and starts loading its content, then OnComponentLoaded marks
 * the view as loaded and applies the stored list and open state.
 */
using System.Collections.Generic;
using static ApplicationViewMonoBehaviour;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>
    /// View component
    /// </summary>
    public sealed class UnityMarketPlaceViewComponent : UnityUIViewComponentBase
    {
        /// <summary>
        /// Set only once the content has loaded, not when the asset has; until then Open, Close and
        /// Data only record state.
        /// </summary>
        private bool isLoaded;
        private bool isOpen;

        /// <summary>
        /// Starts empty so a view that loads before any Data call gets an empty list rather than
        /// null.
        /// </summary>
        private IList<ViewMarketPlaceOfferHolder> offerHolders = new List<ViewMarketPlaceOfferHolder>();

        public UnityMarketPlaceViewComponent(IUnityModuleMediator mediator, string name) : base(mediator.Facade)
        {
            this.LoadAsset(name);
        }

        public void Open()
        {
            this.isOpen = true;

            if (this.isLoaded)
            {
                // Pushes the stored list without refreshing; the null holder call that follows
                // does the single refresh.
                this.Data(this.offerHolders, false);
                this.Data((ViewMarketPlaceOfferHolder)null, true);

                this.DisplayElement.SetActiveInSelf(true);
                this.DisplayElement.SelectCompatibleManager(true);
            }
        }

        public void Close()
        {
            this.isOpen = false;

            if (this.isLoaded)
            {
                this.DisplayElement.SetActiveInSelf(false);
                this.DisplayElement.SelectCompatibleManager(false);
            }
        }

        public void Data(IList<ViewMarketPlaceOfferHolder> data, bool refresh = true)
        {
            // Stored even when nothing is shown, so a later Open or content load pushes the latest
            // list.
            this.offerHolders = data;

            if (this.isLoaded && this.isOpen)
            {
                DialogueMarketOffersBase viewData = this.DisplayElement.GetComponentInWindowGameObject<DialogueMarketOffersBase>() as DialogueMarketOffersBase;
                viewData.UpdateCollection(this.offerHolders);
                
                if (refresh)
                {
                    viewData.RefreshList();
                }
            }
        }

        /// <summary>
        /// A one-argument call binds to this overload rather than to the one with the optional
        /// refresh flag, because C# prefers the candidate that needs no default argument; it only
        /// refreshes the list the dialogue already holds.
        /// </summary>
        public void Data(ViewMarketPlaceOfferHolder offerHolder)
        {
            if (this.isLoaded)
            {
                DialogueMarketOffersBase viewData = this.DisplayElement.GetComponentInWindowGameObject<DialogueMarketOffersBase>() as DialogueMarketOffersBase;
                viewData.RefreshList();
            }
        }

        public void BuyOfferAndSpecialDealBonusResult(ViewMarketPlaceOfferHolder offerHolder)
        {
            // Both purchase result handlers refresh the dialogue through a null holder update.
            this.Data((ViewMarketPlaceOfferHolder)null, true);
        }

        public void PurchaseCopperForRewardedVideoResult(ViewMarketPlaceOfferHolder offerHolder)
        {
            this.Data((ViewMarketPlaceOfferHolder)null, true);
        }

        public void Data(ViewMarketPlaceOfferHolder offerHolder, bool refresh = true)
        {
            if (this.isLoaded)
            {
                DialogueMarketOffersBase viewData = this.DisplayElement.GetComponentInWindowGameObject<DialogueMarketOffersBase>() as DialogueMarketOffersBase;
                viewData.UpdateData(offerHolder);

                if (refresh)
                {
                    viewData.RefreshList();
                }
            }
        }

        protected override void OnLoadComplete()
        {
            // The window is activated but kept unselected until its content has loaded.
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            DialogueMarketOffersBase viewData = this.DisplayElement.GetComponentInWindowGameObject<DialogueMarketOffersBase>() as DialogueMarketOffersBase;
            viewData.UpdateCollection(this.offerHolders);

            // Subscribed before Load so that a completion raised during Load is still caught.
            this.DisplayElement.Content.OnLoadComplete += this.OnComponentLoaded;
            this.DisplayElement.Content.Load(this.Facade);
            
            base.OnLoadComplete();
        }

        private void OnComponentLoaded(object sender, System.EventArgs args)
        {
            // Unsubscribed first so this handler runs once per load.
            this.DisplayElement.Content.OnLoadComplete -= this.OnComponentLoaded;
            this.isLoaded = true;

            DialogueMarketOffersBase viewData = this.DisplayElement.GetComponentInWindowGameObject<DialogueMarketOffersBase>() as DialogueMarketOffersBase;
            viewData.UpdateCollection(this.offerHolders);
            viewData.RefreshList();

            // Applies an Open or Close call that was made while loading was under way.
            this.DisplayElement.SelectCompatibleManager(this.isOpen);
        }
    }
}
