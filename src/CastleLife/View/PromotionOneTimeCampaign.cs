using System;
using Common.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;

namespace CastleLife.View
{
    /// <summary>
    /// Campaign promotion that finishes once an executed offer requires this campaign's item.
    /// </summary>
    internal class PromotionOneTimeCampaign : IPromotion
    {
        public event Action<IPromotion> FinishedCallback;

        private readonly IUnityModuleMediator parentMediator;
        private uint campaignId;

        private bool removed;

        public PromotionOneTimeCampaign(IUnityModuleMediator parentMediator, uint campaignId)
        {
            this.parentMediator = parentMediator;
            this.campaignId = campaignId;
        }

        public void Prepare()
        {
            
        }

        public bool IsReady()
        {
            return !this.removed;
        }

        public void HandleViewNotification(IViewNotification notification)
        {
            if (notification.GetID() == OfferExecutedNotification.ID)
            {
                OfferExecutedNotification arguments = notification as OfferExecutedNotification;
                // Matches any requirement of the executed offer that lists the campaign id.
                if (arguments.OfferItem.Definition.Requirements.Any(_FilterCampaign))
                {
                    // The campaign id itself is sent as the item id for the debit.
                    Dispatcher.SendRootNotification(new PlayerDebitSingleNotification() {ItemId = this.campaignId, Silent = false});
                    removed = true;
                    // FinishedCallback is called without a null check, so a subscriber must be
                    // registered before a matching offer runs.
                    FinishedCallback(this);
                }
            }
        }

        public void Dispose()
        {
            
        }

        private bool _FilterCampaign(RequirementDefinition definition)
        {
            return definition.Items.Any(_ => _.Id == this.campaignId);
        }
    }
}
