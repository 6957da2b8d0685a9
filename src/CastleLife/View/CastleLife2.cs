/*
 * Two mediators that react to view notifications. SupportHotfixMediator watches user update
 * entries that touch CampaignFloatingItem. When the number of items for campaign definition 9353
 * or 9354 has grown since its last look, it walks every tile object and calls b, h or e with the
 * model's current timestamp on items whose j, p, D or G values exceed that timestamp plus a
 * threshold. TapjoyMediator forwards focus, view start and one shop offer to the Tapjoy plugin,
 * and turns each positive coin reward into a queued spend job. These jobs run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Collection;
using Common.ExceptionHandling;
using Common.GoogleAnalytics;
using Common.Mvc;
using Common.Util;
using Common.WwwAccess;
using Ionic.Zip;
using JetBrains.Annotations;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using ProtoBuf;
using UnityEngine;

namespace CastleLife.View
{
	internal sealed class SupportHotfixMediator : UnityMediator<SupportHotfixMediator>
    {
        /// <summary>
        /// Last item count seen per campaign definition; a definition without an entry counts as 0.
        /// </summary>
        private readonly SafeDictionary<CampaignFloatingDefinition, int> cached = new SafeDictionary<CampaignFloatingDefinition, int>();
        
        public SupportHotfixMediator()
        {
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this, new[] { UserUpdateManagerEntryNotification.ID });
        }

        public override void HandleNotification(IViewNotification e)
        {
            if (e.GetID() == UserUpdateManagerEntryNotification.ID)
            {
                UserUpdateManagerEntryNotification entry = e as UserUpdateManagerEntryNotification;

                if (entry.AffectedItemTypes.Contains(typeof(CampaignFloatingItem)))
                {
                    // Definition 9353 uses a threshold of 0, so any value later than the current
                    // timestamp leads to its call with that timestamp.
                    if (0 < this.check(9353))
                    {
                        this.update(0);
                    }
                    if (0 < this.check(9354))
                    {
                        // Computed in long arithmetic because the first factor is 1000L; the
                        // product is 6,048,000,000,000, so only values more than that far beyond
                        // the current timestamp are acted on.
                        this.update(1000L * 1000 * 60 * 60 * 24 * 7 * 10);
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many items the definition has gained since the last call and records the new
        /// count; unknown definitions and counts that have not risen give 0. Example: cached 2,
        /// model now lists 3, so 3 is stored and 1 returned; a later call still seeing 3 returns 0.
        /// A drop leaves the cache unchanged.
        /// </summary>
        private int check(uint id)
        {
            CampaignFloatingDefinition definition = this.Facade.Definitions.CampaignsFloating.Get(id);

            if (null != definition)
            {
                int known = 0;

                this.cached.TryGetValue(definition, out known);
                ICollection<CampaignFloatingItem> item = this.Facade.ModelProxy.l().A((RootDefinition)definition, false);

                if (item.Count > known)
                {
                    this.cached.SetValue(definition, item.Count);

                    return item.Count - known;
                }
            }

            return 0;
        }

        private void update(long veil)
        {
            TileObjectItemGroup landbase = this.Facade.ModelProxy.G();
            long now = this.Facade.ModelProxy.TimeStamp;

            foreach (TileObjectItem tileObjectItem in landbase)
            {
                // Example with veil 0 and now 100: j() returning 150 leads to b(100); j()
                // returning 100 or less leaves the item unchanged.
                if ((now + veil) < tileObjectItem.j())
                {
                    tileObjectItem.b(now);
                }
                if ((now + veil) < tileObjectItem.p())
                {
                    tileObjectItem.h(now);
                }

                HarvestBuildingItem harvest = tileObjectItem as HarvestBuildingItem;
                if (null != harvest)
                {
                    if ((now + veil) < harvest.D())
                    {
                        harvest.b(now);
                    }
                    if ((now + veil) < harvest.G())
                    {
                        harvest.e(now);
                    }
                }
            }
        }
    }
}

namespace CastleLife.View
{
    /// <summary>Responsible for the logic and triggering of the tapjoy advertisement.</summary>
    internal sealed class TapjoyMediator : UnityMediator<TapjoyMediator>
    {
        private struct Job
        {
            public int SpendAmount;
        }

        ///<summary>
        ///Identifies what currency the player will be rewarded with.
        ///</summary>
        private const UInt32 CurrencyHardId = 13;
        private readonly UnityAdvertisementTapjoy plugin;
        /// <summary>
        /// The head job is the one whose SubtractCoins call is outstanding; it stays queued until
        /// the spend callback dequeues it, so at most one subtraction is in flight.
        /// </summary>
        private readonly Queue<Job> jobs = new Queue<Job>();

        public TapjoyMediator(UnityAdvertisementTapjoy advertisementPlugin)
        {
            plugin = advertisementPlugin;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this,
                UnityShopOfferItemSelectedNotification.ID,
                UnityFocusRegainedNotification.ID,
                ViewStartedNotification.ID);
        }

        public override void OnRegister()
        {
            plugin.OnAdvertisingCoinsReceived += onTapjoyReward;
            plugin.OnAdvertisingCoinsSpent += onTapjoyCurrencyCB;

            base.OnRegister();
        }

        public override void OnRemove()
        {
            plugin.OnAdvertisingCoinsReceived -= onTapjoyReward;
            plugin.OnAdvertisingCoinsSpent -= onTapjoyCurrencyCB;
            
            // Unlike OnRegister, base.OnRemove is not called here.
            plugin.Dispose();
        }

        public override void HandleNotification(IViewNotification e)
        {
            if (UnityFocusRegainedNotification.ID == e.GetID())
            {
                plugin.FetchCoinTotals();
            }
            else if (UnityShopOfferItemSelectedNotification.ID == e.GetID())
            {
                UnityShopOfferItemSelectedNotification notification = e as UnityShopOfferItemSelectedNotification;

                if (notification.OfferItem.Definition.Id == 8052)
                {
                    plugin.ShowTapjoyOffers();
                }
            }
            else if (ViewStartedNotification.ID == e.GetID())
            {
                plugin.FetchCoinTotals();
                plugin.FetchCoinTotals();
            }
        }

        /// <summary>
        /// Rewards of zero or less are dropped. A job is pushed at once only when it is the sole
        /// queued job; otherwise the job in flight starts it on completion. Example: rewards 5 then
        /// 3 arrive before any callback, so SubtractCoins(5) is sent and 3 waits until 5 is booked.
        /// </summary>
        private void onTapjoyReward(object _, UnityAdvertisementTapjoy.CoinsArgs args)
        {
            if (0 < args.Coins)
            {
                jobs.Enqueue(new Job() {SpendAmount = args.Coins});

                if (jobs.Count == 1)
                {
                    pushCurrentJob();
                }
            }
        }

        private void onTapjoyCurrencyCB(object _, UnityAdvertisementTapjoy.CoinsArgs args)
        {
            completeCurrentJob();
        }

        private void pushCurrentJob()
        {
            if (0 < jobs.Count)
            {
                var job = jobs.Peek();
                plugin.SubtractCoins(job.SpendAmount);
            }
        }

        /// <summary>
        /// Expects a queued job, since Queue.Dequeue throws InvalidOperationException when empty.
        /// Books the job's amount rather than the callback's figure, asks for an immediate score
        /// push, then starts the next job.
        /// </summary>
        private void completeCurrentJob()
        {
            Job job = jobs.Dequeue();

            this.GetController().SendNotification(new PlayerBookNotification()
            {
                Amount = job.SpendAmount,
                DefinitionId = CurrencyHardId
            });
            this.GetController().SendNotification(new ProgressPushScoreNotification()
            {
                Weight = ProgressScoreWeight.Immediate
            });

            pushCurrentJob();
        }
    }
}
