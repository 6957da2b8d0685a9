/*
 * Schedules a recurring happy-hour campaign. When the stored finish tick has passed, no campaign
 * item is found and the campaign isn't completed, it books the campaign with an expiration 3357
 * seconds ahead and pushes progress at once. The next possible start lies one to two days past
 * that active window and is saved in PlayerPrefs, from which the constructor reloads it.
 */
using System;
using System.Globalization;
using Common.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using UnityEngine;

namespace CastleLife.View
{
    internal class PromotionHappyHour : IPromotion
    {
        public event Action<IPromotion> PromotionFinishedCallback;

        private readonly IUnityModuleMediator parentMediator;
        private readonly CampaignDefinition campaignDefinition;
        private long waitFinishTick;

        /// <summary>
        /// 3357 seconds; both activationTimeout and the next finish tick add it.
        /// </summary>
        private const int DurationActiveInSeconds = 55 * 60 + 57; // 55 Minutes, 57 seconds
        /// <summary>
        /// 86400 to 172800 seconds; Random.Range with ints excludes the max, so the wait is 86400
        /// to 172799 seconds.
        /// </summary>
        private const int DurationInactiveInSecondsMin = 24 * 60 * 60 * 1;
        private const int DurationInactiveInSecondsMax = 24 * 60 * 60 * 2;
        private const long MinimalTimeout = TimeSpan.TicksPerSecond * 60;

        private readonly String waitFinishTickKey = "Promo2_WaitFinishTick";

        public PromotionHappyHour(uint campaignId, IUnityModuleMediator parentMediator)
        {
            this.campaignDefinition = parentMediator.Facade.c().Campaigns.Get(campaignId);
            this.parentMediator = parentMediator;
            waitFinishTick = _LoadState();
        }

        public void PresentPromotion()
        {
            HandleUpdateState();
        }

        public bool CanPresentPromotion()
        {
            // Presentability depends only on completion; the finish tick is checked later in
            // HandleUpdateState.
            return !this.campaignDefinition.IsCompleted(this.parentMediator.Facade.D());
        }

        public void HandleNotification(IViewNotification notification)
        {

        }

        public void Dispose()
        {

        }

        private void HandleUpdateState()
        {
            long now = parentMediator.Facade.D().a();
            CampaignItem shouldRemove = parentMediator.Facade.D().L().C(campaignDefinition);
            if (waitFinishTick < now && null == shouldRemove && !campaignDefinition.IsCompleted(parentMediator.Facade.D()))
            {
                // We need to wait and show an active state
                Int32 waitTime = UnityEngine.Random.Range(DurationInactiveInSecondsMin, DurationInactiveInSecondsMax);
                Int64 activationTimeout = now + TimeSpan.FromSeconds(DurationActiveInSeconds).Ticks;

                // Example: a wait of 100000 seconds plus 3357 gives a finish tick
                // 1,033,570,000,000 ticks after now.
                waitFinishTick = now + TimeSpan.FromSeconds(waitTime + DurationActiveInSeconds).Ticks;
                PlayerPrefs.SetString(waitFinishTickKey, waitFinishTick.ToString(CultureInfo.InvariantCulture));
                if (MinimalTimeout < activationTimeout)
                {
                    this.parentMediator.GetController().SendNotification(
                        new PlayerBookNotification()
                        {
                            DefinitionId = this.campaignDefinition.Id,
                            ExpirationTick = activationTimeout
                        });
                    this.parentMediator.GetController().SendNotification(new ProgressPushScoreNotification(){Weight = ProgressScoreWeight.Immediate});
                }
            }
            
            // shouldRemove was read before any booking in this call, so a call that books finds
            // null and debits nothing.
            if (null != shouldRemove)
            {
                this.parentMediator.GetController().SendNotification(new PlayerDebitSingleNotification() { ItemId = shouldRemove.Id, Amount = 1 });
            }
        }

        private Int64 _LoadState()
        {
            Int64 result;
            // Missing or unparsable values give Int64.MinValue, below any later now, so the first
            // update can start the campaign.
            if (Int64.TryParse(PlayerPrefs.GetString(waitFinishTickKey,Int64.MinValue.ToString()), out result))
            {
                return result;
            }
            return Int64.MinValue;
        }
    }
}
