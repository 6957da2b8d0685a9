/*
 * Shows SponsorPay video, interstitial and offer-wall advertising and credits coins the player
 * earns from them. Model lookups find two floating campaigns, 9175 for video and 9681 for
 * interstitial. While the video campaign exists, a method registered with the update handler
 * re-evaluates each campaign's requirements and reacts only when a result changes. Plugin
 * callbacks create or dispose the "VideoAd" UI component, track whether an interstitial is ready
 * and book positive coin deltas as currency 13. A click on that component shows a ready
 * interstitial or otherwise starts brand engage.
 */
using System;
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
    /// <summary>Responsible for the logic and triggering of the advertisement video.</summary>
    internal sealed class SponsorPayMediator : UnityMediator<SponsorPayMediator>
    {
        private const UInt32 CurrencyHardId = 13;
        private const string VideoAdOpenEventName = "OpenVideoAd";
        private const String KeyDisplayedOfferWallInfo = "sp_displayed_offer_wall_info";

        /// <summary>
        /// Ids passed to the model's campaign lookup in tryResolveCampaign.
        /// </summary>
        [UsedImplicitlyAttribute(ImplicitUseKindFlags.Assign)] private readonly UInt32 videoAdCampaignId = 9175;
        [UsedImplicitlyAttribute(ImplicitUseKindFlags.Assign)] private readonly UInt32 interstitialAdCampaignId = 9681;
        private readonly UnityAdvertisementSponsorPay plugin;
        private readonly UpdateHandler updateHandler;
        private readonly String currencyName;
        private readonly string videoAdUIAsset = "VideoAd";

        /// <summary>
        /// Non-null exactly while OptimizedUpdateMethod is registered with the update handler;
        /// tryResolveCampaign and OnRemove set and clear it together with interstitialCampaignItem.
        /// </summary>
        private CampaignFloatingItem videoCampaignItem;
        private UnityUISimpleViewComponent videoAdViewComponent;
        /// <summary>
        /// Previous requirement results, kept for edge detection in the show methods; OnResume
        /// resets both to false.
        /// </summary>
        private bool videoAdLastRequirementCheckResult;

	    /// <summary>
	    /// Set from the interstitial request callbacks and cleared whenever an interstitial is
	    /// started or shown, so a click uses an interstitial at most once per positive response.
	    /// </summary>
	    private bool interstitialAvailable;
	    private CampaignFloatingItem interstitialCampaignItem;
        private bool interstitialAdLastRequirementCheckResult;

        public SponsorPayMediator(UnityAdvertisementSponsorPay advertisementPlugin, UpdateHandler handler)
        {
            plugin = advertisementPlugin;
            updateHandler = handler;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this,
                ViewStartedNotification.ID,
                UserUpdateManagerEntryNotification.ID,
                UnityShopOfferItemSelectedNotification.ID,
                UnityFocusRegainedNotification.ID);
        }

        public override void HandleNotification(IViewNotification e)
        {
            if (UserUpdateManagerEntryNotification.ID == e.GetID())
            {
                UserUpdateManagerEntryNotification updateManagerEntryNotification =
                    e as UserUpdateManagerEntryNotification;

                if (updateManagerEntryNotification.AffectedItemTypes.Contains(typeof (CampaignFloatingItem)))
                {
                    tryResolveCampaign();
                }
            }
            else if (UnityFocusRegainedNotification.ID == e.GetID())
            {
                plugin.RequestNewAdvertisingCoins(currencyName);
                OnResume();
            }
            else if (UnityShopOfferItemSelectedNotification.ID == e.GetID())
            {
                UnityShopOfferItemSelectedNotification notification = e as UnityShopOfferItemSelectedNotification;
                // Shop offer 5310 books one unit of definition 9129, not silently, before the
                // offer wall is launched.
                if (notification.OfferItem.Definition.Id == 5310)
                {
                    this.GetController().SendNotification(new PlayerBookNotification()
                    {
                        Amount = 1,
                        DefinitionId = 9129,
                        Silent = false
                    });
                    plugin.LaunchAdvertisingOfferWall(currencyName);
                }
            }
            else if (ViewStartedNotification.ID == e.GetID())
            {
                plugin.RequestNewAdvertisingCoins(currencyName);

                // Only when a video campaign is already tracked; OnResume performs the same check
                // itself.
                if (null != videoCampaignItem)
                {
                    OnResume();
                }
            }
        }

        // Called when the mediator is registered.
        public override void OnRegister()
        {
            // Every handler is attached and caching enabled before StartSponsorPay runs, so events
            // raised once it starts already find their handlers.
            plugin.videoAdStartedCB += onVideoStartedCB;
            plugin.OnAdvertisingCoinDeltaReceived += onDeltaCB;
            plugin.setVideoAdCaching(true);
            plugin.setInterstitialAdCaching(true);
            plugin.OnAdvertisingBrandEngageRequestResponseReceived += onVideoCachingInfo;
            plugin.OnAdvertisingBrandEngageResultReceived += onClosedCB;
            plugin.OnAdvertisingOfferWallResultReceived += onOfferWallOpenCB;
            plugin.OnAdvertisingInterstitialRequestErrorReceived += onOfferWallCachingInfo;
            plugin.OnAdvertisingInterstitialRequestResponseReceived += onOfferWallFetchErrorCB;
            plugin.OnAdvertisingBrandEngageRequestErrorReceived += onVideoUnavailableCB;
            plugin.UserDidCompleteOfferCB += onVideoCompletedCB;
            plugin.StartSponsorPay();
            base.OnRegister();
        }

        // Called when the mediator is removed.
        public override void OnRemove()
        {
            plugin.videoAdStartedCB -= onVideoStartedCB;
            plugin.OnAdvertisingCoinDeltaReceived -= onDeltaCB;
            plugin.OnAdvertisingBrandEngageRequestResponseReceived -= onVideoCachingInfo;
            plugin.OnAdvertisingBrandEngageResultReceived -= onClosedCB;
            plugin.OnAdvertisingOfferWallResultReceived -= onOfferWallOpenCB;
            plugin.OnAdvertisingInterstitialRequestErrorReceived -= onOfferWallCachingInfo;
            plugin.OnAdvertisingInterstitialRequestResponseReceived -= onOfferWallFetchErrorCB;
            plugin.OnAdvertisingBrandEngageRequestErrorReceived -= onVideoUnavailableCB;
            plugin.UserDidCompleteOfferCB -= onVideoCompletedCB;
            // The update method is registered only while a video campaign is tracked, so it is
            // unregistered only in that case.
            if (null != videoCampaignItem)
            {
                updateHandler.Unregister(OptimizedUpdateMethod);
                videoCampaignItem = null;
                interstitialCampaignItem = null;
            }
            // Disposes the VideoAd component if one exists and does nothing otherwise.
            VideoAdRevealTest(false);
            plugin.Dispose();
            base.OnRemove();
        }

        /// <summary>
        /// Acts only on transitions of the video campaign. Absent to present: both items are stored
        /// and the update method is registered once. Present to absent: the method is unregistered,
        /// both items are cleared and the VideoAd component is disposed. While the video campaign
        /// stays present nothing changes, so the interstitial item remains the one found when
        /// tracking began, possibly null.
        /// </summary>
        private void tryResolveCampaign()
        {
            CampaignFloatingItem newCampaignItem = this.Facade.ModelProxy.l().C(videoAdCampaignId);
            CampaignFloatingItem newInterstitialCampaignItem =
                this.Facade.ModelProxy.l().C(interstitialAdCampaignId);
            if (null == videoCampaignItem)
            {
                if (null != newCampaignItem)
                {
                    videoCampaignItem = newCampaignItem;
                    interstitialCampaignItem = newInterstitialCampaignItem;
                    updateHandler.Register(OptimizedUpdateMethod, 1f, 0f);
                }
            }
            else if (null == newCampaignItem)
            {
                updateHandler.Unregister(OptimizedUpdateMethod);
                videoCampaignItem = null;
                interstitialCampaignItem = null;
                if (null != videoAdViewComponent)
                {
                    videoAdViewComponent.Dispose();
                    videoAdViewComponent = null;
                }
            }
        }

        /// <summary>
        /// deltaTime is unused; OnResume calls this directly with 0.
        /// </summary>
        private void OptimizedUpdateMethod(float deltaTime)
        {
            showVideoAdAdperCurrentRequirements();
            showInterstitialAdAdperCurrentRequirements();
        }

        /// <summary>
        /// Resetting both previous results to false makes a requirement that is still true count as
        /// a fresh rising edge. Example: video requirement true before and after focus returns, so
        /// runVideoAd is called again.
        /// </summary>
        private void OnResume()
        {
            if (null != videoCampaignItem)
            {
                videoAdLastRequirementCheckResult = false;
                interstitialAdLastRequirementCheckResult = false;
                OptimizedUpdateMethod(0);
            }
        }

        /// <summary>
        /// Runs only while videoCampaignItem is non-null. False to true requests new brand engage
        /// offers, true to false hides the VideoAd component, and an unchanged result does nothing;
        /// the new result is stored in every case.
        /// </summary>
        private void showVideoAdAdperCurrentRequirements()
        {
            bool videoAdRequirementCheckResult = videoCampaignItem.B().A(this.Facade.ModelProxy);

            if (!videoAdLastRequirementCheckResult && videoAdRequirementCheckResult)
            {
                runVideoAd();
            }
            else if (videoAdLastRequirementCheckResult && !videoAdRequirementCheckResult)
            {
                VideoAdRevealTest(false);
            }

            videoAdLastRequirementCheckResult = videoAdRequirementCheckResult;
        }

        /// <summary>
        /// Unlike the video path, only the rising edge acts and a falling edge just records false.
        /// A null item stores false so no earlier true is carried over.
        /// </summary>
        private void showInterstitialAdAdperCurrentRequirements()
        {
            if (null == interstitialCampaignItem)
            {
                interstitialAdLastRequirementCheckResult = false;
                return;
            }

            bool interstitialAdRequirementCheckResult =
                interstitialCampaignItem.B().A(this.Facade.ModelProxy);

            if (!interstitialAdLastRequirementCheckResult)
            {
                if (interstitialAdRequirementCheckResult)
                {
                    runInterstitialAd();
                }
            }
            interstitialAdLastRequirementCheckResult = interstitialAdRequirementCheckResult;
        }

        private void onVideoStartedCB(string obj)
        {
            _showOfferWallFeaturedTabTooltipAsTemplate();
            plugin.RequestNewAdvertisingCoins(currencyName);
        }

        private void onDeltaCB(object _, UnityAdvertisementSponsorPay.CoinDeltaArgs args)
        {
            // Rounds away from zero before converting: a delta of 2.5 books 3, while 0.4 rounds to
            // 0 and -0.5 to -1, and neither of those is booked.
            long amountEarned = Convert.ToInt64(System.Math.Round(args.CoinDelta, MidpointRounding.AwayFromZero));
            if (0 < amountEarned)
            {
                this.GetController().SendNotification(new PlayerBookNotification() {Amount = amountEarned, DefinitionId = CurrencyHardId});
                this.GetController().SendNotification(new ProgressPushScoreNotification()
                {
                    Weight = ProgressScoreWeight.Immediate
                });
            }
        }

        /* SPONSORPAY > START > OFFERWALL > OFFER_WALL_NOTIFICATIONS

        Notification for displaying the offerwall tab "Featured".

        This method can be used to implement special "first time message" events, to show 
        the user small hints how to use the "pull-to-refresh" feature.

        Note: It is not a guarantee that offers can actually be displayed. You will get this
        notification even if currently no offers are available. */

        private void _showOfferWallFeaturedTabTooltipAsTemplate()
        {
            // GetInt returns the default 0 when the key was never set, so the prompt appears on
            // each video start until Callback has stored 1.
            bool doesNotContainOfferWallInfo = (0 == PlayerPrefs.GetInt(KeyDisplayedOfferWallInfo, 0));

            if (doesNotContainOfferWallInfo)
            {
                var offerWallPrompt = new UnityUISimpleViewComponent.Settings()
                {
                    I18NPlaceholders = new I18nPlaceholders()
                    {
                        {"$title", this.Facade.I18n.GetValue("9681-0-UIOpenPrompt-Upsale_Personal_Space_Header")},
                        {"$text", this.Facade.I18n.GetValue(ApiKeys.PERSONALSPACE_DESCRIPTION)},
                        {"$buttonText", this.Facade.I18n.GetValue("morefreeoffers-0-UIText-CTA_continue")}
                    },
                    Buttons = new[]
                    {
                        new UnityUISimpleViewComponent.Button() {Sprite = "Btn_GREEN_S_PSZeit-Den-Himmel"}
                    },
                    Callback = Callback
                };

                GetView().NotifyObservers(new UnityOpenPromptNotification(
                    new UnityUISimpleViewComponent(this.Facade, "Prompt", offerWallPrompt), this, null));
            }
        }

        private static void Callback(object _, ViewEventArguments __)
        {
            PlayerPrefs.SetInt(KeyDisplayedOfferWallInfo, 1);
        }

        /* SPONSORPAY > END > OFFERWALL > OFFER_WALL_NOTIFICATIONS */

        private void onVideoCachingInfo(bool b)
        {
            // Equivalent to VideoAdRevealTest(b): a true response creates the VideoAd component,
            // false disposes it.
            if (b)
            {
                VideoAdRevealTest(true);
            }
            else
            {
                VideoAdRevealTest(false);
            }
        }

        /// <summary>
        /// Attached to the interstitial request error event; any error marks no interstitial as
        /// ready.
        /// </summary>
        private void onOfferWallCachingInfo(string _)
        {
            interstitialAvailable = false;
        }

        /// <summary>
        /// Attached to the interstitial request response event; the flag takes the reported value.
        /// </summary>
        private void onOfferWallFetchErrorCB(bool b)
        {
            interstitialAvailable = b;
        }

        private void onClosedCB(string _)
        {
            // After a brand engage result, interstitial ads are started again and brand engage
            // restarted.
            this.runInterstitialAd();
            plugin.StartBrandEngage();
        }

        private void onVideoUnavailableCB(string _)
        {
            plugin.StartBrandEngage();
        }

        private void runVideoAd()
        {
            plugin.RequestNewBrandEngageOffers(currencyName, true);
        }

        private void onOfferWallOpenCB(string _)
        {
            VideoAdRevealTest(false);
        }

        /// <summary>
        /// After a completed offer the coin balance is requested, the VideoAd component removed and
        /// a new brand engage request made.
        /// </summary>
        private void onVideoCompletedCB(string b)
        {
            plugin.RequestNewAdvertisingCoins(currencyName);
            VideoAdRevealTest(false);
            runVideoAd();
        }

        private void runInterstitialAd()
        {
            // Cleared before the request so only a response arriving afterwards can mark an
            // interstitial ready.
            interstitialAvailable = false;
            plugin.StartInterstitialAds(currencyName);
        }

        /// <summary>
        /// Showing creates and initialises the component only if none exists, and hiding disposes
        /// and clears it only if present, so repeated calls with the same value have no further
        /// effect.
        /// </summary>
        private void VideoAdRevealTest(bool show)
        {

            if (show)
            {
                if (videoAdViewComponent == null)
                {
                    videoAdViewComponent = new UnityUISimpleViewComponent(this.Facade, videoAdUIAsset,
                        new UnityUISimpleViewComponent.Settings()
                        {
                            Callback = ClickedVideoAd
                        });

                    videoAdViewComponent.InitializeResources();
                }
            }
            else
            {
                if (videoAdViewComponent != null)
                {
                    videoAdViewComponent.Dispose();
                    videoAdViewComponent = null;
                }
            }
        }

        private void ClickedVideoAd(object _, ViewEventArguments args)
        {
            // Only the "OpenVideoAd" event parameter acts; a ready interstitial takes precedence
            // and is consumed, otherwise brand engage starts.
            if (string.Equals(args.Parameter, VideoAdOpenEventName))
            {
                if (interstitialAvailable)
                {
                    interstitialAvailable = false;
                    plugin.ShowInterstitialAd();
                }
                else
                {
                    plugin.StartBrandEngage();
                }
            }
        }
    }
}
