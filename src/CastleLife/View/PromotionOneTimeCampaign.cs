/*
 * Tracks a one-time campaign by id: it shows nothing itself and stays presentable until an
 * executed offer has a requirement observing that campaign, which debits the campaign item, marks
 * the promotion removed and raises PromotionFinishedCallback.
 */
using System;
using Common.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;

namespace CastleLife.View
{
    internal class PromotionOneTimeCampaign : IPromotion
    {
        public event Action<IPromotion> PromotionFinishedCallback;

        private readonly IUnityModuleMediator parentMediator;
        private uint campaignId;

        private bool removed;

        public PromotionOneTimeCampaign(IUnityModuleMediator parentMediator, uint campaignId)
        {
            this.parentMediator = parentMediator;
            this.campaignId = campaignId;
        }

        public void PresentPromotion()
        {
            
        }

        public bool CanPresentPromotion()
        {
            // removed is only ever set to true, so once a matching offer runs this returns false
            // for the object's lifetime.
            return !this.removed;
        }

        public void HandleNotification(IViewNotification notification)
        {
            if (notification.GetID() == OfferExecutedNotification.ID)
            {
                OfferExecutedNotification arguments = notification as OfferExecutedNotification;
                // Matches when any requirement of the executed offer observes a definition whose
                // Id equals campaignId.
                if (arguments.OfferItem.Definition.RequirementsList.Any(_FilterCampaign))
                {
                    this.parentMediator.GetController().SendNotification(new PlayerDebitSingleNotification() {ItemId = this.parentMediator.Facade.D().L().ItemById(this.campaignId).Id, Silent = false});
                    removed = true;
                    // PromotionFinishedCallback is called without a null check, so a subscriber must be
                    // registered before a matching offer runs.
                    PromotionFinishedCallback(this);
                }
            }
        }

        public void Dispose()
        {
            
        }

        private bool _FilterCampaign(RequirementDefinition definition)
        {
            return definition.ObserveDefinitions.Any(_ => _.Id == this.campaignId);
        }
    }
}
