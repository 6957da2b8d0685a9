/*
 * Runs the market place. It scores every market place offer the player qualifies for and keeps a
 * level-dependent number of persisted offer holders, each filled with a random bundle of those
 * offers. It also handles the buy, cancel and boost actions that come from the market place view.
 * After the view-started notification, CreateMarketPlaceOffers builds the score lists,
 * AddOfferHolders restores holders from settings and tops them up, and most notifications end in
 * UpdateOfferHolders, which has the controller create or refresh the offer items behind each
 * holder. The holder list and the score dictionary are shared by rerolls to avoid repeats, and a
 * per-frame Update sends a deferred tile-object notification and redraws the view when a holder's
 * cooldown ends.
 */
using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Linq;
using Common.Mvc;
using Common.Serialization;
using Common.Utility;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
    /// <summary>
    /// Mediator that owns the market place offer holders, their persistence in settings and the
    /// market place view component.
    /// </summary>
    public sealed class UnityMarketPlaceMediator : UnityMediator<UnityMarketPlaceMediator>
    {
        //--- Constants ---
        private const int DefaultDestructDurationInSeconds = 600; // 10 min
        /// <summary>
        /// Floor of the holder-count formula in GetAvailableOfferCount; level 3 yields exactly this
        /// many holders.
        /// </summary>
        private const int MinOfferHoldersCount = 3;
        /// <summary>
        /// Upper cap of GetAvailableOfferCount, reached from level 9 onward.
        /// </summary>
        private const int MaxOfferHoldersCount = 6;
        private const uint LevelDefinitionId = 100;
        private const uint BoostDefinitionId = 7799;
        private const uint PearlsDefinitionId = 6357;
        private const uint MarketPlaceTileObjectDefinitionId = 5185;
        /// <summary>
        /// Delay added to the model time stamp before the tile object is told that the offers
        /// changed; see Update.
        /// </summary>
        private const ushort UpdateTileObjectDelayInMilliseconds = 1000;    // 1 s
        
        
        //--- Types ---
        private sealed class MarketPlaceOfferScore
        {
            /// <summary>
            /// The offer and its level window that this score entry was derived from.
            /// </summary>
            public MarketPlaceOfferDefinition MarketPlaceOfferDefinition;
            /// <summary>
            /// Sum of four weighted parts computed in CreateMarketPlaceOffers, at most 20 + 45 + 20
            /// + 15 = 100.
            /// </summary>
            public double Score;
            /// <summary>
            /// Stays 1 for the first entry of an offer and is recomputed for every further level
            /// step.
            /// </summary>
            public float Share = 1.0f;
            /// <summary>
            /// One more than the number of levels past the offer's start level, so the start level
            /// gives 1 and each later level adds one.
            /// </summary>
            public ushort Count = 1;
        }

        /// <summary>
        /// Pairs an offer definition with its level window and with whether the player met its
        /// requirements when the scores were built.
        /// </summary>
        private sealed class MarketPlaceOfferDefinition
        {
            //--- Fields ---
            public readonly OfferDefinition OfferDefinition;
            /// <summary>
            /// Taken from the minimum amount of the offer's progression requirement.
            /// </summary>
            public readonly int StartLevel;
            /// <summary>
            /// Replaced by the definition's own cap in the constructor.
            /// </summary>
            public readonly int LevelCap = 40;
            public readonly bool FulfilsRequirement;

            //--- Constructors ---
            public MarketPlaceOfferDefinition(OfferDefinition offerDefinition, bool fulfilsRequirement)
            {
                OfferDefinition = offerDefinition;
                // Uses the single requirement of the progression family, cast to int, as the first
                // level at which the offer is scored.
                StartLevel = (int)offerDefinition.Requirements.Single(def => def.Family == Family.RequirementProgression).MinimumAmount;
                LevelCap = offerDefinition.LevelCap;
                FulfilsRequirement = fulfilsRequirement;
            }
        }


        //--- Fields ---
        private readonly string defaultPreferences = Resources.UnityMarketPlaceRefresh;
        /// <summary>
        /// Used only to shuffle the chosen offers of a holder before they are stored.
        /// </summary>
        private readonly Random random = new Random();
        private InherenceDefinition marketPlaceDefinition;
        private ResourceDefinition pearlsDefinition;
        /// <summary>
        /// Holders in display order; rebuilt from settings in AddOfferHolders and written back
        /// after every change.
        /// </summary>
        private readonly List<ViewMarketPlaceOfferHolder> offerHolders = new List<ViewMarketPlaceOfferHolder>();
        /// <summary>
        /// Score entries grouped by what each offer gives; filled through the indexer in
        /// CreateMarketPlaceOffers without a prior key check.
        /// </summary>
        private readonly SafeAutoDictionary<RootDefinition, RandomList<MarketPlaceOfferScore>> availableOfferScoresByOffered = new SafeAutoDictionary<RootDefinition, RandomList<MarketPlaceOfferScore>>();
        private readonly UpdateHandler updateHandler;
        /// <summary>
        /// Guards against registering or unregistering Update more than once with the update
        /// handler.
        /// </summary>
        private bool updateCallbackRegistered;
        /// <summary>
        /// Model tick at which the deferred tile notification fires; 0 means none is pending.
        /// </summary>
        private long updateTileObjectTick;
        private UnityMarketPlaceViewComponent viewComponent;
        private IdleBuildingItem marketPlaceTileObjectItem;
        /// <summary>
        /// Number of score entries built by the last CreateMarketPlaceOffers, used as a second cap
        /// on the holder count.
        /// </summary>
        private int totalAvailableOfferCount;
        /// <summary>
        /// Set only after the first build, so resource and open notifications before the view
        /// starts are ignored.
        /// </summary>
        private bool isViewStarted;

        //--- Constructors ---
        public UnityMarketPlaceMediator(UpdateHandler updateHandler)
        {
            this.updateHandler = updateHandler;
        }

        //--- Methods ---
        public override void RegisterNotificationInterests()
        {
            // Subscribes to view start, opening the market place, item value changes and tile edit
            // mode.
            this.GetView().RegisterMediator(this, new[] {
                CustomNotificationBase<ViewStartedNotification>.ID,
                CustomNotificationBase<UnityOpenMarketPlaceNotification>.ID,
                CustomNotificationBase<UserUpdateItemValueNotification>.ID,
                CustomNotificationBase<UnityTileObjectEditEnableNotification>.ID
            });
        }

        public override void HandleNotification(IViewNotification notification)
        {
            // A resource change can move the player's level, so the holder count is compared with
            // the level-based target and the offers are rebuilt if it differs.
            if(notification.GetID() == CustomNotificationBase<UserUpdateItemValueNotification>.ID) {
                if(isViewStarted) {
                    var userUpdateItemValueNotification = notification as UserUpdateItemValueNotification;
                    if(userUpdateItemValueNotification.AffectedItemTypes.Contains(typeof(ResourceItem))) {
                        var availableOfferCount = GetAvailableOfferCount();
                        if(availableOfferCount != offerHolders.Count) {
                            CreateMarketPlaceOffers();
                            // The target is also capped by how many score entries exist, so a
                            // small pool cannot demand more holders than it can fill.
                            AddOfferHolders(Math.Min(availableOfferCount, totalAvailableOfferCount));
                        }
                    }else {
                        // Changes that touch no resource item leave before UpdateOfferHolders, so
                        // they cause no offer refresh.
                        return;
                    }
                }
            }else if(notification.GetID() == CustomNotificationBase<UnityOpenMarketPlaceNotification>.ID) {
                if(isViewStarted) {
                    OpenMarketPlaceView();                    
                }                
            }else if(notification.GetID() == CustomNotificationBase<UnityTileObjectEditEnableNotification>.ID) {
                // Entering tile edit mode closes the view even before the market place has
                // started.
                CloseMarketPlaceView();
            }else if(notification.GetID() == CustomNotificationBase<ViewStartedNotification>.ID) {
                if(!updateCallbackRegistered) {
                    // Register only once, even if the view-started notification arrives again.
                    updateHandler.Register(Update);
                }
                updateCallbackRegistered = true;
                // The player's items exist only once the view has started (OnRegister runs before the progress load).
                marketPlaceTileObjectItem = ViewProxy.ModelProxy.c().C(MarketPlaceTileObjectDefinitionId);

                // Scores must exist before AddOfferHolders, which does nothing while the score
                // dictionary is empty.
                CreateMarketPlaceOffers();
                AddOfferHolders(Math.Min(GetAvailableOfferCount(), totalAvailableOfferCount));
                SendUpdateMarketPlaceNotification();
                isViewStarted = true;
            }
            // Refreshes the offer items of all holders after every notification that reaches this
            // point, including those this method does not otherwise handle.
            UpdateOfferHolders();
        }

        public override void OnRegister()
        {
            // Both definitions are fetched here because IsMarketPlaceOffer and the pearl checks
            // compare against them later.
            marketPlaceDefinition = Facade.c().Inherences.Get(7677);
            pearlsDefinition = Facade.c().Resources.Get(PearlsDefinitionId);

            base.OnRegister();
        }

        public override void OnRemove()
        {
            if(viewComponent != null) {
                // Detach the handler before disposing so the component cannot call back into this
                // mediator.
                viewComponent.OnEvent -= Base_ViewEvent;
                viewComponent.Dispose();
                viewComponent = null;
            }

            if(updateCallbackRegistered) {
                updateHandler.Unregister(Update);
            }
            updateCallbackRegistered = false;
            // Clears in-memory state only; the holders stay saved in settings and are reloaded on
            // the next start.
            offerHolders.Clear();
            marketPlaceTileObjectItem = null;
            availableOfferScoresByOffered.Clear();

            base.OnRemove();
        }


        private void SendUpdateMarketPlaceNotificationAfterThisDelay()
        {
            // Each call overwrites the deadline, so a burst of updates produces one tile
            // notification one second after the last of them.
            updateTileObjectTick = new DateTime(ViewProxy.ModelProxy.TimeStamp).AddMilliseconds(UpdateTileObjectDelayInMilliseconds).Ticks;
        }

        /// <summary>
        /// Keeps the loaded holders, appends fresh ones until the count is reached and saves the
        /// result; holders beyond the count are kept, not removed.
        /// </summary>
        private void AddOfferHolders(int maxOfferHoldersCount)
        {
            if(availableOfferScoresByOffered.Count > 0) {
                offerHolders.Clear();
                offerHolders.AddRange(LoadOfferHolders());
                for(int offerIndex = offerHolders.Count; offerIndex < maxOfferHoldersCount; offerIndex++) {
                    // Indices step by 10 from the last holder, so holders loaded with 10, 20 and
                    // 30 get a new neighbour with index 40.
                    var offerHolder = new ViewMarketPlaceOfferHolder(offerIndex > 0 ? offerHolders[offerIndex - 1].Index + 10 : 10);
                    // The random replacement value from GetRandomOfferReplacementTimeInSeconds is
                    // passed on as the number of offers to put in the holder.
                    CreateRandomMarketPlaceOffers(offerHolder, GetRandomOfferReplacementTimeInSeconds());
                    offerHolders.Add(offerHolder);
                }
                SaveOfferHolders(offerHolders);
            }
        }

        private void CreateMarketPlaceOffers()
        {
            // Current player level, read as the amount of the level item.
            var levelLength = ViewProxy.ModelProxy.C().GetItemAmount(LevelDefinitionId);
            var definitions = Facade.c().Offers.Entries.Where(IsMarketPlaceOffer);

            totalAvailableOfferCount = 0;
            // Starts from nothing so that offers the player no longer qualifies for disappear.
            availableOfferScoresByOffered.Clear();            
            foreach(var startLevelDefinition in definitions) {
                // Requirements are checked against the model with an empty family list; offers
                // that fail are not scored.
                var fulfilsRequirement = startLevelDefinition.Check(ViewProxy.ModelProxy, new Family[0]);
                var startLevelOffer = new MarketPlaceOfferDefinition(startLevelDefinition, fulfilsRequirement);
                if(fulfilsRequirement) {


                    // How far the player is past the offer's start level; negative when the player
                    // is below it.
                    var startLevelDelta = levelLength - startLevelOffer.StartLevel;
                    var levelCapDelta = Math.Max(0, levelLength - startLevelOffer.LevelCap);
                    // Builds one score entry per level from the start level up to the cap,
                    // stopping at the player's current level, so start 10 at player level 12 gives
                    // three entries with Count 1, 2 and 3.
                    for(var level = startLevelOffer.StartLevel; level <= startLevelOffer.LevelCap; level++) {
                        var charge = startLevelOffer.OfferDefinition.d().Single();
                        var i = (level - startLevelOffer.StartLevel);
                        if(0 > levelLength - level) {
                            break;
                        }
                        

                        var offerScore = new MarketPlaceOfferScore();
                        offerScore.Count = (ushort)(i+1);
                        if(0 < i) {
                        var max = charge.Amount / 1.4f;
                        var offerAmount = startLevelOffer.OfferDefinition.bA;
                        // Since max cancels out, this is 1.4 to the power i times (offerAmount + 1
                        // - 0.1 * level), divided by offerAmount and by Count; for i = 1 and Count
                        // = 2 that is 0.7 times (offerAmount + 1 - 0.1 * level) / offerAmount.
                        offerScore.Share = (float)(max * Math.Pow(1.4f, i) / max * (offerAmount + (1.0f - level * 0.1f))) / offerAmount / offerScore.Count;
                        }
                        offerScore.MarketPlaceOfferDefinition = startLevelOffer;

                        // Each part is clamped to 1 before weighting; for example charge amount 6,
                        // player 10 levels past start, no levels past the cap and 3 extra levels
                        // gives 8 + 22.5 + 0 + 4.5 = 35.
                        var resourceRewardScore = Math.Min(1, charge.Amount / 15.0) * 20;
                        var levelProgressScore = Math.Min(1, startLevelDelta / 20.0) * 45;
                        var levelCapScore = Math.Min(1, levelCapDelta / 20.0) * 20;
                        var extraLevelsScore = Math.Min(1, (level - startLevelOffer.StartLevel) / 10.0) * 15;
                        offerScore.Score = resourceRewardScore + levelProgressScore + levelCapScore + extraLevelsScore;

                        // Entries are grouped by what the offer gives, which lets
                        // CreateRandomMarketPlaceOffers draw a whole group, such as pearls, at
                        // once.
                        availableOfferScoresByOffered[startLevelDefinition.Offered].Add(offerScore);
                        ++totalAvailableOfferCount;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the controller for the boost offer item of the holder, then creates missing offer
        /// items or updates existing ones for each entity.
        /// </summary>
        private void UpdateMarketPlaceOffer(ViewMarketPlaceOfferHolder marketOfferHolder)
        {
            this.GetController().SendNotification(new OfferCreateSingleNotification {
                Definition = Facade.c().Offers.Get(BoostDefinitionId),
                Callback = offerItem => marketOfferHolder.Offer = offerItem
            });
            foreach(var offerEntity in marketOfferHolder.OfferEntities) {
                // The local copy lets each callback write back into the entity it was created for.
                var entity = offerEntity;
                if(entity.OfferItem == null) {
                    this.GetController().SendNotification(new OfferCreateSingleNotification {
                        Definition = Facade.c().Offers.Get(entity.DefinitionId),
                        Callback = offerItem => entity.OfferItem = offerItem,
                        Count = entity.Count,
                        Share = entity.Share
                    });
                }else {
                    this.GetController().SendNotification(new OfferUpdateSingleNotification {
                        OfferItem = entity.OfferItem
                    });
                }
            }
            // A holder whose offers no longer have their requirements is rerolled and refreshed
            // again right away.
            if(marketOfferHolder.GetOfferState(ViewProxy.ModelProxy.TimeStamp) == OfferState.NoRequirements) {
                CreateRandomMarketPlaceOffers(marketOfferHolder, GetRandomOfferReplacementTimeInSeconds());
                UpdateMarketPlaceOffer(marketOfferHolder);
            }
        }

        /// <summary>
        /// Fills a holder with up to count offers whose scores add up to a random target total, and
        /// resets its text, entities and cooldown.
        /// </summary>
        private void CreateRandomMarketPlaceOffers(ViewMarketPlaceOfferHolder marketOfferHolder, int count)
        {
            marketOfferHolder.IsDirty = true;
            marketOfferHolder.LocalizationTag = GetRandomMarketPlaceRefreshTextId();
            marketOfferHolder.OfferEntities.Clear();
            marketOfferHolder.DestructTimeFinish = 0;

            // Pearl offers are drawn deliberately only while no holder shows one; otherwise, or
            // when no pearl group exists, a random group is drawn.
            var createZeroPearlOffers = offerHolders.Any(HolderHasOfferWithPearl);
            var offeredScoresList = createZeroPearlOffers || !availableOfferScoresByOffered.ContainsKey(pearlsDefinition) ? RandomHelper.Between(availableOfferScoresByOffered).Value : availableOfferScoresByOffered[pearlsDefinition];
            offeredScoresList.SortByPropability();
            var maxScore = offeredScoresList.Max(def => def.Score);
            var minScore = offeredScoresList.Min(def => def.Score);
            var deltaScore = maxScore - minScore;
            const double minTotalScoreFactor = 0.03;
            const double maxTotalScoreFactor = 0.97;

            const double distribution = 1.0;
            // With an exponent of 1 the factor is uniform between 0.03 and 0.97.
            var totalScoreFactor = Math.Pow(UnityEngine.Random.value, distribution) * (maxTotalScoreFactor - minTotalScoreFactor) + minTotalScoreFactor;

            // For scores 20 to 80, count 3 and factor 0.5, the target is 20 + 0.5 * 60 * 3 = 110.
            var totalScore = minScore + totalScoreFactor * (maxScore - minScore) * count;

            var selectedOfferScores = new List<MarketPlaceOfferScore>();
            for(var i = count; i > 0; i--) {
                double desiredScore;
                // The last pick takes whatever target is left, so the picks together aim for the
                // total.
                if(i == 1) {
                    desiredScore = totalScore;
                }else {
                    var relativeTotalScore = totalScore / maxScore;
                    // Raises the lower bound only when the remainder could not be reached
                    // otherwise; with 110 left, a maximum of 80 and three picks, 1.375 - 3 is
                    // negative, so the bound stays at 20.
                    var minScoreForFollowing = minScore + Math.Max(0.0, relativeTotalScore - i) * deltaScore;
                    desiredScore = RandomHelper.Between(minScoreForFollowing, Math.Min(totalScore, maxScore));
                    // Following the example, a draw of 50 leaves 60 for the two remaining picks.
                    totalScore = Math.Max(0.0, totalScore - desiredScore);
                }

                MarketPlaceOfferScore bestScore = null;
                var bestScoreDelta = double.MaxValue;

                IEnumerable<MarketPlaceOfferScore> scores;
                // One offer definition appears at most once in a holder.
                var offerScores = offeredScoresList.Where(score => selectedOfferScores.All(def => def.MarketPlaceOfferDefinition.OfferDefinition != score.MarketPlaceOfferDefinition.OfferDefinition));
                // Prefers entries whose definition and count no holder already shows, and falls
                // back to all remaining entries when every one is taken.
                var uniqueScores = offerScores.Where(score => offerHolders.All(holder => holder.OfferEntities.All(offerEntity => offerEntity.DefinitionId != score.MarketPlaceOfferDefinition.OfferDefinition.Id || offerEntity.Count != score.Count)));
                scores = uniqueScores.Count() > 0 ? uniqueScores : offerScores;

                foreach(var score in scores) {
                    // Picks the entry whose score is closest to the desired score for this step.
                    var delta = Math.Abs(desiredScore - score.Score);
                    if(delta < bestScoreDelta) {
                        bestScore = score;
                        bestScoreDelta = delta;
                    }
                }
                if(bestScore == null) {
                    // Runs out of distinct offers, so the holder can end up with fewer than count
                    // entries.
                    break;
                }
                selectedOfferScores.Add(bestScore);
            }
            // Shuffles so the display order does not reveal the order in which scores were chosen.
            var levelOffersTemp = selectedOfferScores.OrderBy(i => random.Next());
            foreach(var levelOfferScore in levelOffersTemp) {
                marketOfferHolder.OfferEntities.Add(new ViewMarketPlaceOfferHolder.OfferEntity {
                    DefinitionId = levelOfferScore.MarketPlaceOfferDefinition.OfferDefinition.Id,
                    Count = levelOfferScore.Count,
                    Share = levelOfferScore.Share
                });
            }
        }

        /// <summary>
        /// Reads the holders saved in settings, using the default resource text when nothing is
        /// saved.
        /// </summary>
        private IList<ViewMarketPlaceOfferHolder> LoadOfferHolders()
        {
            var marketPlaceOffers = ViewProxy.SettingManager.Get(Setting.MarketPlaceOffers) as string;
            if(string.IsNullOrEmpty(marketPlaceOffers)) {
                marketPlaceOffers = defaultPreferences;
            }
            try {
                var jsonHandler = new JsonHandler();
                return jsonHandler.Deserialize<List<ViewMarketPlaceOfferHolder>>(marketPlaceOffers);
            }catch(Exception e) {
                // A parse error is logged and an empty list returned, so AddOfferHolders builds
                // every holder anew.
                Log.Error(Resources.UnityMarketPlaceMediatorOfferHoldersLoad, e);
            }
            return new List<ViewMarketPlaceOfferHolder>();
        }

        /// <summary>
        /// Serialises the holders to JSON in settings; failures are logged and not rethrown.
        /// </summary>
        private void SaveOfferHolders(IList<ViewMarketPlaceOfferHolder> marketPlaceOfferHolders)
        {
            try {
                var jsonHandler = new JsonHandler();
                var marketPlaceOffers = jsonHandler.Serialize(marketPlaceOfferHolders);
                ViewProxy.SettingManager.Set(Setting.MarketPlaceOffers, marketPlaceOffers);
            }catch(Exception e) {
                Log.Error(Resources.UnityMarketPlaceMediatorOfferHoldersSave, e);
            }
        }

        private void UpdateOfferHolders()
        {
            // Refreshes each holder's offer items before the view receives them.
            offerHolders.ForEach(UpdateMarketPlaceOffer);

            SendUpdateMarketPlaceNotificationAfterThisDelay();

            if(viewComponent != null) {
                viewComponent.Data(offerHolders, true);
            }
            foreach(var offerHolder in offerHolders) {
                // Dirty flags are cleared only after the view has been given the data.
                offerHolder.IsDirty = false;
            }
        }

        /// <summary>
        /// Sums what a bought holder gave and shows it as a one-shot icon above the market place
        /// tile object.
        /// </summary>
        private void AddRewardCollectionMessage(IEnumerable<OfferItem> offerItems)
        {
            // Null items are skipped and the rest grouped by what they give, adding up ShareCount
            // per group.
            var shareOffers = offerItems.Where(item => item != null).GroupBy(offerItem => offerItem.Definition.Offered);
            var rewardCollectionStructs = new Dictionary<RootDefinition, RewardDefinition.RewardStruct>();
            foreach(var groupedOffers in shareOffers) {
                uint offerTotalShareCount = 0;

                foreach(var offerItem in groupedOffers) {
                    offerTotalShareCount += offerItem.ShareCount;
                }

                rewardCollectionStructs.Add(
                    groupedOffers.Key, 
                    new RewardDefinition.RewardStruct {
                        Definition = groupedOffers.Key,
                        TotalAmount = offerTotalShareCount
                    }
                );
            }
            foreach(var offerItem in offerItems) {
                foreach(var prizeStruct in offerItem.Definition.Rewards.A(ViewProxy.ModelProxy)) {
                    if(!rewardCollectionStructs.ContainsKey(prizeStruct.GainDefinition)) {
                        rewardCollectionStructs.Add(prizeStruct.GainDefinition, new RewardDefinition.RewardStruct { Definition = prizeStruct.GainDefinition, TotalAmount = 0 });
                    }
                    // Each reward adds gain amount times count times share, truncated; for example
                    // 10 * 2 * 0.75 adds 15.
                    rewardCollectionStructs[prizeStruct.GainDefinition].TotalAmount += (long)(prizeStruct.GainAmount * offerItem.Count * offerItem.Share);
                }
            }
            var dataSet = new ViewCustomDataSet();
            dataSet.Add(Resources.UnityMarketPlaceMediatorRewardsKey, rewardCollectionStructs.Values);
            this.GetView().NotifyObservers(new UnityIngameIconOneShotItemNotification {
                Item = marketPlaceTileObjectItem,
                Data = dataSet,
                Asset = Resources.UnityMarketPlaceMediatorView
            });
        }

        private int GetAvailableOfferCount()
        {
            var levelLength = ViewProxy.ModelProxy.C().GetItemAmount(LevelDefinitionId);
            // Grows by half a holder per level and is capped at six: level 3 gives 3, level 5
            // gives 4, level 9 and above give 6, and level 1 gives 2.
            return Math.Min((int)Math.Floor(MinOfferHoldersCount + (levelLength - MinOfferHoldersCount) * 0.5f), MaxOfferHoldersCount);
        }
        
        /// <summary>
        /// The result is used as the number of offers per holder; it grows with the player level.
        /// </summary>
        private int GetRandomOfferReplacementTimeInSeconds()
        {
            var levelLength = (int)ViewProxy.ModelProxy.C().GetItemAmount(LevelDefinitionId);

            switch(levelLength) {
                case 3:
                    return 1;
                case 4:
                case 5:
                    return RandomHelper.Between(1, 3);
                case 6:
                    return RandomHelper.Between(1, 4);
                default:
                    // For levels outside 3 to 6, the values grow with level for keys 4 down to 1;
                    // level 12 gives 12, 7, 5 and 4.
                    var chanceTable = new Dictionary<int, int> {
                            {4, levelLength},
                            {3, 1 + levelLength / 2},
                            {2, 1 + levelLength / 3},
                            {1, 1 + levelLength / 4}
                        };
                    return RandomHelper.Between<int>(chanceTable, null);
            }
        }

        private void OpenMarketPlaceView()
        {
            // The component is created once and reused; OnRemove disposes it.
            if(viewComponent == null) {
                viewComponent = new UnityMarketPlaceViewComponent(this, Resources.MarketPlaceViewComponent);
                viewComponent.OnEvent += Base_ViewEvent;
            }

            foreach(var offerHolder in offerHolders) {
                // Marks every holder dirty so the freshly opened view redraws all of them.
                offerHolder.IsDirty = true;
            }
            viewComponent.Open();
        }

        private void CloseMarketPlaceView()
        {
            if(viewComponent != null) {
                viewComponent.Close();
            }
        }

        private void SendUpdateMarketPlaceNotification()
        {
            var behaviour = new UnityMarketPlaceOfferChangeBehaviour();
            behaviour.Data = offerHolders;
            GetView().NotifyObservers(new UnityTileObjectFireEventNotification {
                BehaviourTreeEvent = behaviour,
                Item = marketPlaceTileObjectItem
            });
        }

        /// <summary>
        /// Handles user actions from the market place view and saves the holders after every action
        /// on a holder.
        /// </summary>
        private void Base_ViewEvent(object sender, ViewEventArguments e)
        {
            if(e.Action == ViewEventAction.Close) {
                CloseMarketPlaceView();
                return;
            }
            var offerHolder = e.ObjectParameter as ViewMarketPlaceOfferHolder;
            if(e.Action == ViewEventAction.Open) {
                // Open carries a definition rather than a holder and shows the currency info
                // prompt for it.
                this.GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptCurrencyInfoViewComponent(this, ViewProxy, this.GetController(), Resources.UnityMarketPlaceMediatorAssetPath, String.Empty, e.ObjectParameter as RootDefinition), this, null));
                return;
            }
            if(offerHolder == null) {
                return;
            }
            switch(e.Action) {
                case ViewEventAction.SelectItem:
                    viewComponent.Data(offerHolder, true);
                    break;
                case ViewEventAction.Buy:
                    // The item list is copied before rerolling, because the reroll replaces the
                    // holder's entities while the callbacks may still be running.
                    var offerItems = offerHolder.OfferItems.ToList();
                    var offerItemsCount = offerItems.Count;
                    foreach(var entry in offerHolder.OfferItems) {
                        this.GetController().SendNotification(new OfferExecuteNotification {
                            OfferItem = entry,
                            Callback = (isSuccess, removedItems) => {
                                // The counter falls only on success, so the reward message appears
                                // only when every purchase succeeded.
                                if(isSuccess && --offerItemsCount == 0) {
                                    AddRewardCollectionMessage(offerItems);
                                }
                            }
                        });
                    }
                    this.GetController().SendNotification(new PlayerBookNotification {
                        DefinitionId = 7882
                    });
                    // Scores are rebuilt because the purchase changes resources before the holder
                    // is rerolled.
                    CreateMarketPlaceOffers();
                    CreateRandomMarketPlaceOffers(offerHolder, GetRandomOfferReplacementTimeInSeconds());
                    UpdateOfferHolders();
                    viewComponent.Close();
                    break;
                case ViewEventAction.Cancel:
                    CreateRandomMarketPlaceOffers(offerHolder, GetRandomOfferReplacementTimeInSeconds());
                    // A cancelled holder gets new offers but waits
                    // DefaultDestructDurationInSeconds, ten minutes, before it can be used.
                    offerHolder.DestructTimeFinish = new DateTime(ViewProxy.ModelProxy.TimeStamp).AddSeconds(DefaultDestructDurationInSeconds).Ticks;
                    UpdateOfferHolders();
                    viewComponent.Data(offerHolder);
                    break;
                case ViewEventAction.Boost:
                    BoostMarketPlaceOffer(offerHolder);
                    UpdateOfferHolders();
                    break;
            }
            SaveOfferHolders(offerHolders);
        }

        private void BoostMarketPlaceOffer(ViewMarketPlaceOfferHolder marketPlaceOfferHolder)
        {
            var offerItem = marketPlaceOfferHolder.Offer;
            // Runs the boost offer only when it is affordable; otherwise shows the prompt listing
            // what is missing.
            if(offerItem.State == OfferState.OK) {
                this.GetController().SendNotification(new OfferExecuteNotification {
                    OfferItem = offerItem,
                    Callback = (isSuccess, removedItems) => {
                        if(isSuccess) {
                            // Setting the cooldown end to now ends the wait, and the dirty flag
                            // makes the view redraw the holder.
                            marketPlaceOfferHolder.DestructTimeFinish = ViewProxy.ModelProxy.TimeStamp;
                            marketPlaceOfferHolder.IsDirty = true;                            
                        }
                    }
                });
            }else {
                this.GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptChargeDeficienciesViewComponent(this, ViewProxy, Resources.UnityMarketPlaceMediatorInsufficientResourcesTextId, Resources.UnityMarketPlaceMediatorInsufficientResources, offerItem, null), null, new object[] { offerItem }));
            }
        }

        private void Update(float deltaTime)
        {
            // Sends the deferred tile notification once its deadline has passed, then clears it.
            if(0 < updateTileObjectTick && updateTileObjectTick <= ViewProxy.ModelProxy.TimeStamp) {
                SendUpdateMarketPlaceNotification();
                updateTileObjectTick = 0;
            }

            if(viewComponent == null) {
                return;
            }
            // Converts the frame time to ticks; 0.016 s is 160,000 ticks.
            var deltaTick = (long)(deltaTime * TimeSpan.TicksPerSecond);
            
            foreach(var holder in offerHolders) {
                // Redraws only in the frame in which a cooldown ends, that is when its end lies
                // within the last deltaTick ticks.
                if(holder.DestructTimeFinish <= ViewProxy.ModelProxy.TimeStamp && holder.DestructTimeFinish > ViewProxy.ModelProxy.TimeStamp - deltaTick) {
                    viewComponent.Data(offerHolders, true);
                    break;
                }
            }
        }

        private string GetRandomMarketPlaceRefreshTextId()
        {
            var availableTradeboostOffers = Facade.c().Offers.Entries.Where(IsMarketPlaceRefreshOffer);
            // Skips texts already used by any holder, including the holder being rerolled if it is
            // in the list, so its text changes.
            return RandomHelper.Between(availableTradeboostOffers.Where(definition => !offerHolders.Any(offerHolderDefinition => offerHolderDefinition.LocalizationTag == definition.LocalizationTag))).LocalizationTag;
        }

        private bool IsMarketPlaceOffer(OfferDefinition def)
        {
            // An offer belongs to the market place when its family matches and the collection from
            // c() contains the market place definition.
            return def.Family == Family.OfferMarketPlace && def.c().Contains(marketPlaceDefinition);
        }

        private bool IsMarketPlaceRefreshOffer(OfferDefinition def)
        {
            // Only offers whose localisation tag exists in I18n can provide refresh texts.
            return def.Family == Family.OfferMarketPlace && !String.IsNullOrEmpty(def.LocalizationTag) && ViewProxy.I18n.Exists(def.LocalizationTag);
        }

        private bool HolderHasOfferWithPearl(ViewMarketPlaceOfferHolder holder)
        {
            // Only entities whose offer item has been created are checked, so freshly rerolled
            // entities do not count yet.
            return holder.OfferEntities.Any(i => i.OfferItem != null && i.OfferItem.Definition.Offered == pearlsDefinition);
        }
    }
}
