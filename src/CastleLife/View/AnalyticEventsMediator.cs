/*
 * Turns game notifications into analytics events. OnRegister subscribes to a fixed set of
 * notification IDs and takes a snapshot of the current widgets. HandleNotification then sends each
 * notification to a Track overload, which filters by definition ID and builds a key-value payload.
 * Every payload ends in Track(long, Dictionary, params string[]), which adds the player level and
 * passes the event to the gameAnalytics, flurry and adjustIo trackers, and to a queued remote
 * request when remote tracking is on. The ID whitelists, adjustIoMapping and listWidgets are the
 * shared state. Session and device data go out separately, through remote request notifications.
 */
#region Using statements

using Common.Collection;
using Common.Mvc;
using Common.Utility;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Model.Remote;
using Life.Unity.Application;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

#endregion

namespace CastleLife.View
{
    // ####################################################################################################################################
    internal sealed class AnalyticEventsMediator : UnityMediator<AnalyticEventsMediator>
    {
        // ====================================================================================================================================
        private const bool DebugMode = false;
        /// <summary>
        /// Holds the Setting.DeviceTracked flag, so that TrackDevice sends device info only while
        /// that stored setting is still false.
        /// </summary>
        private readonly Life.Model.SettingManager settingManager;

        // ====================================================================================================================================
        private const bool TrackSessions = true;
        /// <summary>
        /// Any of these trackers may be null. The central Track method checks each of
        /// gameAnalytics, flurry and adjustIo before use, so passing null turns off that tracker's
        /// events.
        /// </summary>
        private readonly UnityTrackingGameAnalytics gameAnalytics;
        private readonly UnityTrackinGoogleAnalytics googleAnalytics;
        private readonly UnityTrackingFlurry flurry;
        private readonly UnityTrackingAdjustIo adjustIo;
        /// <summary>
        /// Gates only the remote enqueue step in the central Track method. The session request sent
        /// by TrackDevice does not depend on it.
        /// </summary>
        private readonly bool trackRemote;
        /// <summary>
        /// Gates SendAnalyticsDeviceInfo only. TrackDevice still sets Setting.DeviceTracked when
        /// this is false.
        /// </summary>
        private readonly bool trackDevice;
        /// <summary>
        /// Assigned in OnRegister. HandleNotification compares it against AffectedItemTypes to
        /// decide whether a manager update concerns widgets.
        /// </summary>
        private Type widgetType;
        /// <summary>
        /// Whitelist of quest definition IDs whose start and finish are reported. Filled once in
        /// the constructor.
        /// </summary>
        private readonly EnhancedHashSet<uint> trackingQuests;
        /// <summary>
        /// Tile object definition IDs that are reported when placed.
        /// </summary>
        private readonly EnhancedHashSet<uint> trackingTileObjects;
        /// <summary>
        /// Offer definition IDs that are reported when executed.
        /// </summary>
        private readonly EnhancedHashSet<uint> trackingOffers;
        /// <summary>
        /// Keys are built by CreateAdjustioEventKey. An event reaches adjustIo only if its key is
        /// found here, and the matching value is what gets passed to adjustIo.TrackEvent.
        /// </summary>
        private readonly Dictionary<string, string> adjustIoMapping;
        /// <summary>
        /// Reward definition IDs that count as demand rewards. DemandRewardedPredicate filters
        /// reward entries against this list.
        /// </summary>
        private readonly List<uint> demandRewardedDefintion;
        // ====================================================================================================================================
        private const string MainCategoryUser = "User";
        /// <summary>
        /// These subcategory strings form the second path segment of User events. The two tutorial
        /// names also appear as keys in adjustIoMapping.
        /// </summary>
        private const string SubCategoryUserLevelReached = "LevelReached";
        private const string SubCategoryUserTutorial01Finished = "Tutorial01Finished";
        private const string SubCategoryUserTutorial02Finished = "Tutorial02Finished";

        // ====================================================================================================================================
        private const string MainCategorySocial = "Social";
        /// <summary>
        /// SubCategorySocialPublished is used as the value of the "STYPE" pair, not as a path
        /// segment. The event path itself uses Connected.
        /// </summary>
        private const string SubCategorySocialPublished = "Published";
        private const string SubCategorySocialConnected = "Connected";

        // ====================================================================================================================================
        private const string MainCategoryTileObjects = "TileObject";
        private const string SubCategoryTileObjectAdd = "Add";

        // ====================================================================================================================================
        private const string MainCategoryQuest = "Quest";
        private const string SubCategoryQuestStarted = "Started";
        private const string SubCategoryQuestFinished = "Finished";
        /// <summary>
        /// Both tutorial quest IDs are also in trackingQuests. Completing either one therefore
        /// produces a Quest/Finished event and a User tutorial event.
        /// </summary>
        private const uint QuestIdQuestbook02 = 5205u;
        private const uint QuestIdMarketPlace01 = 6653u;

        // ====================================================================================================================================
        private const string MainCategoryOffer = "Offer";
        private const string SubCategoryOfferExecuted = "Executed";


        // ====================================================================================================================================
        private const string MainCategoryWidget = "Widget";
        /// <summary>
        /// Widget events come only from ProcessWidgetUpdates, which diffs the model against
        /// listWidgets.
        /// </summary>
        private const string SubCategoryWidgetAdded = "Added";
        private const string SubCategoryWidgetRemoved = "Removed";
        /// <summary>
        /// The last known set of widgets. It is filled in OnRegister and then kept in step with the
        /// model by ProcessWidgetUpdates.
        /// </summary>
        private readonly List<WidgetItem> listWidgets = new List<WidgetItem>();

        // ====================================================================================================================================
        private const string MainCategoryDemand = "Demand";
        /// <summary>
        /// Demand subcategories are passed to the Demand-category overloads. FortuneWheel events
        /// reuse some of the same texts under a different main category.
        /// </summary>
        private const string SubCategoryDemandExecuted = "Executed";
        private const string SubCategoryDemandCanceled = "Canceled";
        private const string SubCategoryDemandBoosted = "Boosted";
        private const string SubCategoryDemandExpired = "Expired";
        private const string SubCategoryDemandRewarded = "Rewarded";

        private const string MainCategoryFortuneWheel = "FortuneWheel";
        private const string SubCategoryFortuneWheelBoosted = "Boosted";
        private const string SubCategoryFortuneWheelExpired = "Expired";
        private const string SubCategoryFortuneWheelExecuted = "Executed";
        /// <summary>
        /// FortuneWheelDemandDefinitionId routes demand notifications to the FortuneWheel branches.
        /// FortuneWheelMeterDefinitionId is the item whose amount GetNextDemandPayback reports as
        /// "prID".
        /// </summary>
        private const uint FortuneWheelMeterDefinitionId = 9584u;
        private const uint FortuneWheelDemandDefinitionId = 9594u;
        private const uint FortuneWheelCoinDefinitionId = 9583u;

        /// <summary>
        /// Resource IDs read through C().GetItemAmount for session and remote event payloads.
        /// MaterialResourceId also supplies "eProd" for executed demands.
        /// </summary>
        private const uint SoftCurrencyResourceId = 12u;
        private const uint HardCurrencyResourceId = 13u;
        private const uint MaterialResourceId = 17u;

        // ..........................................................................................................
        private const string DeviceLoggedPrefKey = "_AnalyticsDeviceLogged";

        #region Constructors, Destructors

        // ------------------------------------------------------------------------------------------------------------
        public AnalyticEventsMediator(SettingManager settingManager, UnityTrackingGameAnalytics gameAnalytics, UnityTrackinGoogleAnalytics googleAnalytics, UnityTrackingFlurry flurry, UnityTrackingAdjustIo adjustIo, bool trackRemote,
                                      bool trackDevice)
        {
            // The constructor only stores references and builds the lookup tables. No tracker is
            // contacted until a notification arrives.
            this.settingManager = settingManager;
            this.gameAnalytics = gameAnalytics;
            this.flurry = flurry;
            this.adjustIo = adjustIo;
            this.googleAnalytics = googleAnalytics;
            this.trackRemote = trackRemote;
            this.trackDevice = trackDevice;

            // Quests not listed here skip the Quest events and reach only the tutorial check in
            // Track(QuestItem, QuestViewState).
            trackingQuests = new EnhancedHashSet<uint> {
                4452,
                7962,
                4434,
                4440,
                4436,
                4447,
                4445,
                4443,
                5193,
                6651,
                6665,
                4059,
                7953,
                5179,
                5181,
                5219,
                5171,
                3968,
                5205,
                4473,
                6659,
                7816,
                6653
            };

            // A placed tile object is tracked only when its definition ID is in this set. Any
            // other placement is ignored.
            trackingTileObjects = new EnhancedHashSet<uint> {
                113,
                114,
                123,
                186,
                188,
                117,

                2385,
                2400,
                2408,
                2417,
                2446,
                2452,
                2463,
                2484,
                1591,
                2493,
                2494,
                2460,
                3064,
                1553,
                9405,
            };

            // Offer execution is tracked only for these definition IDs. The demand and
            // fortune-wheel follow-up checks in HandleNotification run for every offer regardless.
            trackingOffers = new EnhancedHashSet<uint> {
                6517,
                8003,
                8004,
                8005,
                8006,
                8007,
                8009,
                8011,
                9277,
                9278
            };

            // Only reward entries with these definition IDs produce Demand/Rewarded events.
            demandRewardedDefintion = new List<uint> {
                9433,
                9434,
                9435,
            };

            // A key is the category path joined with "/", plus "/" and the eID value when the
            // payload has one. For example, categories Quest and Finished with eID 42 give
            // "Quest/Finished/42". A key not found here sends nothing to adjustIo.
            adjustIoMapping = new Dictionary<string, string> {
                { "Tutorial/Quest/Quest004_BuildSuppyShed", "b1ibob" },
                { SubCategoryUserTutorial01Finished, "iiy6ok" },
                { SubCategoryUserTutorial02Finished, "xirtzf" },
                { "Quest/Quest026_Exchange03/Completed", "pyxxus" },
                { "Quest/Quest026_Exchange03/Given", "16f7bz" },
                { "Quest/Quest034_BuildSuppyTown/Given", "izy6o2" },
                { "Quest/Quest040_BuildBattlefield01/Given", "c7a5a0" },
                { "Quest/Quest064_BuildBasement/Given", "yrsr6z" },
                { "Quest/Quest075_BuildQuestbook02/Given", "8ss4oi" },
                { "Quest/Quest076_BuildMarketplace/Given", "writ24" },
                { "Quest/Quest093_BuyPier/Given", "lxfu8g" },
                { "Quest/Quest094_BuyVillage/Given", "2oxzqs" },
                { "Quest/Quest095_BuyForest/Given", "vm2vbh" },
                { "Quest/Quest096_Exchange01Required/Given", "5g2pjr" },
                { "Quest/Quest097_Exchange02Required/Given", "gsg0x7" },
                { "Quest/Quest098_BuyRedwood/Given", "iuwksc" },
                { "Quest/Quest102_Build02Tavern02/Given", "b3ywg0" },
                { "Quest/Quest106_Build02Forester/Given", "xnpb4q" },
                { "Quest/Quest276_Pier01/Given", "0jyr7v" },
                { "Quest/Quest280_Marketplace01/Given", "y52ada" },
                { "Quest/Quest023_Build02Village/Completed", "xbtsjg" },
                { "Quest/Quest025_Build02Forest/Completed", "xm55ey" },
                { "Quest/Quest027_Build02Redwood/Completed", "m9rgjp" },
                { "Quest/Quest085_Build02ExchangeStation/Completed", "zlkg28" },
                { "Quest/Quest103_Build02Tavern03/Completed", "bt6ofh" },
                { "Quest/Quest104_Build02Questbook02/Completed", "tq2ey1" },
                { "Quest/Quest117_Build02Post/Completed", "jvjroz" },
            };
        }

        #endregion

        #region Methods

        // --------------------------------------------------------------------------------------------------------
        public override void OnRegister()
        {
            // Registers for exactly the notifications handled in HandleNotification. A handler
            // for a new notification only runs once its ID is also added here.
            GetView().RegisterMediator(this, CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID, CustomNotificationBase<UserUpdateItemValueNotification>.ID,
                                                      CustomNotificationBase<UserUpdateManagerEntryNotification>.ID, CustomNotificationBase<UserRewardedNotification>.ID, CustomNotificationBase<UserLeveledUpNotification>.ID,
                                                      CustomNotificationBase<DemandExecutedIncreasedNotification>.ID, CustomNotificationBase<DemandCanceledNotification>.ID,
                                                      CustomNotificationBase<DemandExpiredNotification>.ID, CustomNotificationBase<QuestViewStateChangedNotification>.ID, CustomNotificationBase<PlayfieldTileObjectPlacedNotification>.ID,
                                                      CustomNotificationBase<OfferExecutedNotification>.ID, CustomNotificationBase<SocialPublishedNotification>.ID, CustomNotificationBase<ViewStartedNotification>.ID,
                                                      CustomNotificationBase<RemoteSupportRequestedNotification>.ID);

            // Records the widgets present at registration, so ProcessWidgetUpdates reports only
            // changes made after this point and never the initial set.
            foreach (var widget in Facade.ModelProxy.n()) {
                listWidgets.Add(widget);
            }

            // Set here rather than at construction. HandleNotification reads it when a manager
            // update arrives.
            widgetType = typeof(WidgetItem);
        }

        // ------------------------------------------------------------------------------------------------------------
        public override void HandleNotification(IViewNotification notification)
        {
            // The widget diff runs only when the update lists WidgetItem among its affected types.
            // Other manager updates are ignored.
            if (notification.GetID() == CustomNotificationBase<UserUpdateManagerEntryNotification>.ID) {
                var ntf = notification as UserUpdateManagerEntryNotification;
                if (ntf.AffectedItemTypes.Contains(widgetType)) {
                    ProcessWidgetUpdates();
                }
            } else if (notification.GetID() == CustomNotificationBase<QuestViewStateChangedNotification>.ID) {
                var ntf = notification as QuestViewStateChangedNotification;
                // The previous view state is passed on so that the quest Track overload can tell a
                // real start apart from a quest leaving the Undefined state.
                Track(ntf.QuestItem, ntf.PreviousViewState);
            } else if (notification.GetID() == CustomNotificationBase<PlayfieldTileObjectPlacedNotification>.ID) {
                var ntf = notification as PlayfieldTileObjectPlacedNotification;
                // The TileObjectItem overload returns early on null and on definition IDs outside
                // trackingTileObjects.
                Track(ntf.TileObjectItem);
            } else if (notification.GetID() == CustomNotificationBase<OfferExecutedNotification>.ID) {
                var ntf = notification as OfferExecutedNotification;
                // The offer is tracked first, subject to its own whitelist. Any demand-related
                // events are added after it.
                Track(ntf.OfferItem);
                //Track DemandBoost 
                if (ntf.ParentOwner is DemandItem) {
                    var demand = ntf.ParentOwner as DemandItem;
                    if (demand.Definition.DefinitionId == FortuneWheelDemandDefinitionId) {
                        // On the wheel, a boost-produce offer logs Boosted and then Executed, so
                        // each boost also counts as an execution. A plain produce offer logs only
                        // Executed, and other offer families log nothing extra. The explicit null
                        // picks the three-parameter overload, which logs under FortuneWheel.
                        if (ntf.OfferItem.Definition.Family == Family.OfferBoostProduce) {
                            Track(demand, SubCategoryFortuneWheelBoosted, null);
                            Track(demand, SubCategoryFortuneWheelExecuted, null);
                        } else if (ntf.OfferItem.Definition.Family == Family.OfferProduce) {
                            Track(demand, SubCategoryFortuneWheelExecuted, null);
                        }
                    } else if (ntf.OfferItem.Definition.Family == Family.OfferBoostConstruct) {
                        // With two arguments, C# picks Track(DemandItem, string), so this logs
                        // Demand/Boosted with only eID and lvl.
                        Track(ntf.ParentOwner as DemandItem, SubCategoryDemandBoosted);
                    }
                }
            } else if (notification.GetID() == CustomNotificationBase<UserRewardedNotification>.ID) {
                var ntf = notification as UserRewardedNotification;

                // Events are produced only when the parent is a demand. Each matching reward entry
                // produces its own event, so one reward notification can log several.
                if (ntf.ParentItem as DemandItem != null) {
                    foreach (var rewardStruct in ntf.Rewarded.Where(DemandRewardedPredicate)) {
                        Track(ntf.ParentItem as DemandItem, rewardStruct);
                    }
                }
            } else if (notification.GetID() == CustomNotificationBase<UserLeveledUpNotification>.ID) {
                var ntf = notification as UserLeveledUpNotification;
                // Routes to Track(long), which builds the LevelReached event for the new level.
                Track(ntf.Level);
            } else if (notification.GetID() == CustomNotificationBase<SocialPublishedNotification>.ID) {
                var ntf = notification as SocialPublishedNotification;
                // Track(bool) ignores false, so failed or cancelled publishes log nothing.
                Track(ntf.Result == SocialResult.Success);
            } else if (notification.GetID() == CustomNotificationBase<ViewStartedNotification>.ID) {
                // Sends a session request on every view start, and device info the first time
                // only.
                TrackDevice();
            } else if (notification.GetID() == CustomNotificationBase<DemandExecutedIncreasedNotification>.ID) {
                var ntf = notification as DemandExecutedIncreasedNotification;
                Track(ntf.DemandItem);
            } else if (notification.GetID() == CustomNotificationBase<DemandCanceledNotification>.ID) {
                var ntf = notification as DemandCanceledNotification;
                // Cancelling the wheel is logged as FortuneWheel/Expired. Any other demand is
                // logged as Demand/Canceled.
                if (ntf.DemandItem.Definition.DefinitionId == FortuneWheelDemandDefinitionId) {
                    Track(ntf.DemandItem, SubCategoryFortuneWheelExpired, null);
                } else {
                    Track(ntf.DemandItem, SubCategoryDemandCanceled);
                }
            } else if (notification.GetID() == CustomNotificationBase<DemandExpiredNotification>.ID) {
                var ntf = notification as DemandExpiredNotification;
                // With two arguments, C# picks Track(DemandItem, string) over the overload that
                // has an optional parameter. Expirations of every demand are therefore logged
                // under Demand, using the shared "Expired" text.
                Track(ntf.DemandItem, SubCategoryFortuneWheelExpired);
            } else if (notification.GetID() == CustomNotificationBase<RemoteSupportRequestedNotification>.ID) {
                var ntf = notification as RemoteSupportRequestedNotification;
                // Passes only whether the remote result was OK. TrackSessionState resends device
                // info on success.
                TrackSessionState(ntf.Result == RemoteResult.OK);
            }
        }

        /// <summary>
        /// Reports two independent things: the start and finish of whitelisted quests, and tutorial
        /// completion for two specific quest IDs. A single completion can trigger both.
        /// </summary>
        private void Track(QuestItem questItem, QuestViewState previousState)
        {
            if (trackingQuests.Contains(questItem.Definition.DefinitionId)) {
                string subCategory = null;
                if (questItem.QuestViewState == QuestViewState.Completed) {
                    subCategory = SubCategoryQuestFinished;
                } else if (questItem.QuestViewState == QuestViewState.Running && previousState != QuestViewState.Undefined) {
                    subCategory = SubCategoryQuestStarted;
                }

                if (subCategory != null) {
                    var level = GetLevel();
                    var customData = new Dictionary<string, string> {
                        { "en", questItem.Definition.Title },
                        { "eID", questItem.Definition.DefinitionId.ToString() }
                    };
                    // Yields the game-analytics path "/Quest/Started" or "/Quest/Finished",
                    // followed by the en, eID and lvl pairs as key-value segments.
                    Track(level, customData, MainCategoryQuest, subCategory);
                }
            }

            // The tutorial check ignores the whitelist. The central Track method gets an empty
            // payload apart from lvl, so the adjustIo key has no eID segment.
            if (questItem.QuestViewState == QuestViewState.Completed) {
                string subCategory = null;
                if (questItem.Definition.DefinitionId == QuestIdQuestbook02) {
                    subCategory = SubCategoryUserTutorial01Finished;
                } else if (questItem.Definition.DefinitionId == QuestIdMarketPlace01) {
                    subCategory = SubCategoryUserTutorial02Finished;
                }

                if (subCategory != null) {
                    Track(GetLevel(), MainCategoryUser, subCategory);
                }
            }
        }

        private void Track(long userLevel)
        {
            // The formatted string becomes a third category. At level 5 the flurry name is
            // "User/LevelReached/Custom/User/Reached/5" and the game-analytics path ends with
            // "/lvl-5".
            Track(userLevel, MainCategoryUser, SubCategoryUserLevelReached, string.Format("Custom/User/Reached/{0}", userLevel));
        }

        private void Track(OfferItem offerItem)
        {
            // "eProd" is the sum of TotalFeeAmount over all invoices. For example, invoices of 10
            // and 5 give "15", and an offer with no invoices gives "0".
            if (trackingOffers.Contains(offerItem.Definition.DefinitionId)) {
                var level = GetLevel();
                var customData = new Dictionary<string, string>(3) {
                    { "en", offerItem.Definition.Title },
                    { "eID", offerItem.Definition.DefinitionId.ToString() },
                    { "eProd", offerItem.Invoices.Sum(i => i.TotalFeeAmount).ToString() }
                };
                Track(level, customData, MainCategoryOffer, SubCategoryOfferExecuted);
            }
        }

        /// <summary>
        /// The parameter defaults to null. A null item, or one outside trackingTileObjects, is
        /// ignored without logging.
        /// </summary>
        private void Track(TileObjectItem tileObjectItem = null)
        {
            if (null != tileObjectItem && trackingTileObjects.Contains(tileObjectItem.Definition.DefinitionId)) {
                Track(tileObjectItem, SubCategoryTileObjectAdd);
            }
        }

        /// <summary>
        /// Uses the key "tn" for the title, where quest and offer payloads use "en".
        /// </summary>
        private void Track(TileObjectItem tileObjectItem, string subCategory)
        {
            var level = GetLevel();
            var customData = new Dictionary<string, string>(2) {
                { "tn", tileObjectItem.Definition.Title },
                { "eID", tileObjectItem.Definition.DefinitionId.ToString() }
            };
            Track(level, customData, MainCategoryTileObjects, subCategory);
        }

        /// <summary>
        /// Removals are handled before additions. As a result, the added check runs against a list
        /// that no longer holds removed widgets.
        /// </summary>
        private void ProcessWidgetUpdates()
        {
            // ToList fixes the removed set before the loop changes listWidgets. Enumerating the
            // lazy Where while removing from the same list would throw.
            var removedWidgets = listWidgets.Where(WidgetRemovedPredicate).ToList();
            foreach (var widget in removedWidgets) {
                Track(widget, SubCategoryWidgetRemoved);
                listWidgets.Remove(widget);
            }

            // The added set is also fixed first, because WidgetAddedPredicate reads listWidgets
            // and the loop appends to it.
            var addedWidgets = Facade.ModelProxy.n().Where(WidgetAddedPredicate).ToList();
            foreach (var widget in addedWidgets) {
                Track(widget, SubCategoryWidgetAdded);
                listWidgets.Add(widget);
            }
        }

        /// <summary>
        /// Widget payloads carry the same "tn" and "eID" pairs as tile objects, under the Widget
        /// category.
        /// </summary>
        private void Track(WidgetItem widget, string subCategory)
        {
            var level = GetLevel();
            var customData = new Dictionary<string, string>(2) {
                { "tn", widget.Definition.Title },
                { "eID", widget.Definition.DefinitionId.ToString() }
            };
            Track(level, customData, MainCategoryWidget, subCategory);
        }

        /// <summary>
        /// The plain Demand event carries only eID. The central Track method adds lvl to it.
        /// </summary>
        private void Track(DemandItem item, string category)
        {
            var level = GetLevel();
            var customData = new Dictionary<string, string>(1) {
                { "eID", item.Definition.DefinitionId.ToString() }
            };
            Track(level, customData, MainCategoryDemand, category);
        }

        /// <summary>
        /// "eProd" is the current amount of MaterialResourceId held by the demand's item manager at
        /// the moment of execution.
        /// </summary>
        private void Track(DemandItem item)
        {
            var level = GetLevel();
            var customData = new Dictionary<string, string>(2) {
                { "eID", item.Definition.DefinitionId.ToString() },
                { "eProd", item.ItemManager.C().GetItemAmount(MaterialResourceId).ToString() }
            };
            Track(level, customData, MainCategoryDemand, SubCategoryDemandExecuted);
        }

        /// <summary>
        /// One event per reward entry. "count" is that entry's TotalAmount, and "rwID" is the
        /// reward definition, not the demand.
        /// </summary>
        private void Track(DemandItem item, RewardDefinition.RewardStruct rewardStruct)
        {
            var level = GetLevel();
            var customData = new Dictionary<string, string>(4) {
                { "eID", item.Definition.DefinitionId.ToString() },
                { "tn", rewardStruct.Definition.Title },
                { "rwID", rewardStruct.Definition.DefinitionId.ToString() },
                { "count", rewardStruct.TotalAmount.ToString() }
            };
            Track(level, customData, MainCategoryDemand, SubCategoryDemandRewarded);
        }

        /// <summary>
        /// Logs FortuneWheel/Executed with the reward's title, ID and count placed before the
        /// common demand fields that the next overload adds.
        /// </summary>
        private void TrackDemandReward(DemandItem itemm, RewardDefinition.RewardStruct rewardStruct)
        {
            var customData = new Dictionary<string, string>(3) {
                { "tn", rewardStruct.Definition.Title },
                { "rwID", rewardStruct.Definition.DefinitionId.ToString() },
                { "count", rewardStruct.TotalAmount.ToString() }
            };
            Track(itemm, SubCategoryDemandExecuted, customData);
        }

        /// <summary>
        /// Fills a caller-given dictionary in place. Dictionary.Add throws if that dictionary
        /// already holds eID, prID, en or enID. Every event from here goes under
        /// MainCategoryFortuneWheel.
        /// </summary>
        private void Track(DemandItem itemm, string category, Dictionary<string, string> customData = null)
        {
            if (customData == null) {
                customData = new Dictionary<string, string>();
            }
            customData.Add("eID", itemm.Definition.DefinitionId.ToString());
            // "prID" is the current amount of the wheel meter item, read from the demand's item
            // manager.
            customData.Add("prID", GetNextDemandPayback(itemm).ToString());
            // The reward fields are added only when a reward sourced from this demand exists.
            // Otherwise the payload has just eID, prID and lvl.
            var reward = GetDemandReward(itemm);
            if (reward != null) {
                customData.Add("en", reward.Definition.GainDefinition.Title);
                customData.Add("enID", reward.Definition.DefinitionId.ToString());
            }
            Track(GetLevel(), customData, MainCategoryFortuneWheel, category);
        }

        /// <summary>
        /// Returns the first reward item whose RewardSourceItemId equals the demand's Id, or null
        /// when there is none.
        /// </summary>
        private RewardItem GetDemandReward(DemandItem item)
        {
            var demandPaybackRewards = item.Manager.AllRewardItem().Where(reward => reward.RewardSourceItemId == item.Id).ToList();
            if (demandPaybackRewards.Count > 0) {
                return demandPaybackRewards[0];
            }

            return null;
        }

        /// <summary>
        /// Reads the meter amount from the demand's own item manager, not from Facade.ModelProxy.
        /// </summary>
        private long GetNextDemandPayback(DemandItem item)
        {
            return item.ItemManager.C().GetItemAmount(FortuneWheelMeterDefinitionId);
        }

        /// <summary>
        /// Only a successful publish is logged, as Social/Connected with STYPE set to Published.
        /// </summary>
        private void Track(bool state)
        {
            if (state) {
                var level = GetLevel();
                var customData = new Dictionary<string, string>(1);
                customData.Add("STYPE", SubCategorySocialPublished);
                Track(level, customData, MainCategorySocial, SubCategorySocialConnected);
            }
        }

        // --------------------------------------------------------------------------------------------------------
        private void TrackDevice()
        {
            // This session request goes to the controller on every view start, whatever
            // trackRemote or trackDevice is set to.
            var sessionRequest = new RemoteSessionRequestNotification {
                SessionData = new SessionData {
                    Level = GetLevel(),
                    SoftCurrencyAmount = Facade.ModelProxy.C().GetItemAmount(SoftCurrencyResourceId),
                    HardCurrencyAmount = Facade.ModelProxy.C().GetItemAmount(HardCurrencyResourceId),
                    MaterialResourceAmount = Facade.ModelProxy.C().GetItemAmount(MaterialResourceId),
                    AdvertiserId = Facade.E().GetAdvertiserId(),
                    ClientLocalTicks = DateTime.UtcNow.Ticks
                }
            };
            GetController().SendNotification(sessionRequest);

            // The flag is set even when trackDevice is false, so device info is never tried again
            // through this path.
            if (!settingManager.Is(Setting.DeviceTracked)) {
                SendAnalyticsDeviceInfo();
                settingManager.Set(Setting.DeviceTracked, true);
            }
        }

        /// <summary>
        /// Unlike TrackDevice, this path ignores Setting.DeviceTracked. Device info is resent after
        /// every successful support request.
        /// </summary>
        private void TrackSessionState(bool requestSucceeded)
        {
            if (requestSucceeded) {
                SendAnalyticsDeviceInfo();
            }
        }

        private void SendAnalyticsDeviceInfo()
        {
            // When device tracking is off, nothing is enqueued, on either the view-start path or
            // the support-request path.
            if (trackDevice) {
                var deviceData = new AnalyticsDeviceData {
                    Model = SystemInfo.deviceModel,
                    OperatingSystem = SystemInfo.operatingSystem,
                    Memory = SystemInfo.systemMemorySize,
                    Extras = new Dictionary<string, string>(2) {
                        { "dataPath", Facade.E().GetPersistentDataPath() }
                    }
                };

                // CPU, graphics and resolution fields are filled only on Android. On other
                // platforms they keep their defaults and Extras holds only dataPath.
                if (UnityEngine.Application.platform == RuntimePlatform.Android) {
                    deviceData.CpuCount = SystemInfo.processorCount;
                    deviceData.CpuType = SystemInfo.processorType;
                    deviceData.Graphics = SystemInfo.graphicsDeviceName;
                    deviceData.Extras.Add("resolution", string.Format("{0}x{1}", UnityConfig.DisplayMetrics.WidthPixels, UnityConfig.DisplayMetrics.HeightPixels));
                }

                // Device data reaches the remote side as an enqueue request, separate from the
                // events sent by the central Track method.
                GetController().SendNotification(new RemoteEnqueueRequestNotification {
                    RequestData = deviceData
                });
            }
        }

        // ------------------------------------------------------------------------------------------------------------
        private void Track(long userLevel, params string[] categories)
        {
            // A fresh dictionary is used, so the payload holds only the lvl pair.
            Track(userLevel, new Dictionary<string, string>(), categories);
        }

        private void Track(long userLevel, Dictionary<string, string> customData, params string[] categories)
        {
            // The caller's dictionary is changed: lvl is added to it. Passing the same dictionary
            // twice makes Dictionary.Add throw on the duplicate "lvl" key.
            Assertion.AssertNotNull(customData, "Custom data must not be null!");
            customData.Add("lvl", userLevel.ToString());

            if (gameAnalytics != null) {
                float value;
                // When the payload has a "credsSum" that parses as a float, it is sent as the
                // design event value. Otherwise the event goes without a value.
                if (customData.ContainsKey("credsSum") && float.TryParse(customData["credsSum"], out value)) {
                    gameAnalytics.TrackDesignEvent(CreateCategory(customData, categories), value);
                } else {
                    gameAnalytics.TrackDesignEvent(CreateCategory(customData, categories));
                }
            }

            // Flurry, adjustIo and the remote step each have their own try/catch. An exception in
            // one is logged, and the later steps still run.
            try {
                // Payloads with more than 10 pairs, lvl included, are skipped for flurry only.
                // Flurry also receives the category path without data segments.
                if (customData.Count <= 10) {
                    if (flurry != null && flurry.TrackEvents) {
                        flurry.LogEvent(CreateCategory(categories), customData);
                    }
                }
            } catch (Exception ex) {
                Log.Error("AnalyticEventsMediator.Track", "Flurry error: {0}", ex);
            }

            try {
                if (adjustIo != null) {
                    // For example, categories Demand and Boosted with eID "42" give
                    // "Demand/Boosted/42". A null key means there is no mapping, and nothing is
                    // sent.
                    var key = CreateAdjustioEventKey(customData, categories);
                    if (key != null) {
                        adjustIo.TrackEvent(key);
                    }
                }
            } catch (Exception ex) {
                Log.Error("AnalyticEventsMediator.Track", "Adjustio error: {0}", ex);
            }

            try {
                // Events are enqueued only when trackRemote is set and the controller has a
                // handler registered for RemoteEnqueueRequestNotification.
                if (trackRemote && GetController().IsRegistered(CustomNotificationBase<RemoteEnqueueRequestNotification>.ID)) {
                    var metricsData = new AnalyticsEventData {
                        Event = CreateCategory(customData, categories),
                        Level = userLevel,
                        SoftCurrencyAmount = Facade.ModelProxy.C().GetItemAmount(SoftCurrencyResourceId),
                        HardCurrencyAmount = Facade.ModelProxy.C().GetItemAmount(HardCurrencyResourceId),
                        MaterialResourceAmount = Facade.ModelProxy.C().GetItemAmount(MaterialResourceId)
                    };

                    GetController().SendNotification(new RemoteEnqueueRequestNotification {
                        RequestData = metricsData
                    });
                }
            } catch (Exception ex) {
                Log.Error("AnalyticEventsMediator.Track", "Remote error: {0}", ex);
            }
        }

        // --------------------------------------------------------------------------------------------------------
        public long GetLevel()
        {
            // Every event payload and session request takes its level from this method.
            return GetProxy<PlayerProxy>().d();
        }

        /// <summary>
        /// Categories Demand and Canceled with eID "42" and lvl "7" give
        /// "/Demand/Canceled/eID-42/lvl-7". The leading slash is kept. A null value appends a lone
        /// "/", and only a final trailing slash is trimmed.
        /// </summary>
        private string CreateCategory(Dictionary<string, string> customData, string[] category)
        {
            var result = new StringBuilder(256);
            for (int i = 0; i < category.Length; i++) {
                result.AppendFormat("/{0}", category[i]);
            }
            foreach (var eventData in customData) {
                if (null != eventData.Value) {
                    result.AppendFormat("/{0}-{1}", eventData.Key, eventData.Value);
                } else {
                    result.AppendFormat("/{0}", eventData.Value);
                }
            }
            return (0 < result.Length && '/' == result[result.Length - 1] ? result.Remove(result.Length - 1, 1) : result).ToString();
        }

        /// <summary>
        /// Joins the categories without a leading slash and leaves out the payload. Flurry event
        /// names are built this way.
        /// </summary>
        private string CreateCategory(string[] category)
        {
            return string.Join("/", category);
        }

        /// <summary>
        /// The key is the category path plus the eID value, if there is one. TryGetValue leaves
        /// result null on a miss, and the caller uses that null to skip adjustIo.
        /// </summary>
        private string CreateAdjustioEventKey(Dictionary<string, string> customData, string[] category)
        {
            var key = string.Join("/", category);
            if (customData.ContainsKey("eID")) {
                key += "/" + customData["eID"];
            }
            string result;
            adjustIoMapping.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// A reward entry counts when its definition ID is in demandRewardedDefintion.
        /// </summary>
        private bool DemandRewardedPredicate(RewardDefinition.RewardStruct rewardStruct)
        {
            return demandRewardedDefintion.Contains(rewardStruct.Definition.DefinitionId);
        }

        /// <summary>
        /// A widget is new when listWidgets does not already contain it.
        /// </summary>
        private bool WidgetAddedPredicate(WidgetItem item)
        {
            return !listWidgets.Contains(item);
        }

        /// <summary>
        /// A widget counts as removed when the current model collection no longer contains it.
        /// </summary>
        private bool WidgetRemovedPredicate(WidgetItem item)
        {
            return !Facade.ModelProxy.n().Contains(item);
        }

        #endregion
    }
}
