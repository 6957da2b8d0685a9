/*
 * Manages demand items: it registers a DemandProxy and seven demand commands, books a first demand
 * at startup when none exists, and sets each demand's absence and running time windows. When a
 * demand needs offers, GenerateOffers scores each eligible market place offer at every level from
 * its start level up to the current level value. It then draws a random score budget and picks up
 * to six distinct offers whose scores lie nearest to successive slices of that budget. Offer items
 * and an upfront reward are requested through controller notifications, and booked items are
 * attached to the demand in callbacks.
 */
namespace Life.Controller.Module
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Common.Mvc;
    using Common.Utility;
    using Common.Collection;
    using Life.Model;
    using Life.Model.Data;
    using Life.Controller.Commands;
    using Life.Controller.Behaviour;
    
    public sealed class DemandModule : IModule, IDisposable
    {
        /// <summary>
        /// Created and registered with the model handler in the constructor; booked demand items
        /// are handed to it in OnDemandBooked.
        /// </summary>
        internal readonly DemandProxy DemandProxy;
        
        private readonly object syncRoot = new object();
        
        /// <summary>
        /// Name used by A() to look up the user proxy from the model handler on every call, rather
        /// than caching it.
        /// </summary>
        private readonly string userProxyName;
        
        private readonly IMvcHandler mvc;

        /// <summary>
        /// Each of the seven registered commands gets this module, so the commands call back into
        /// Startup, Renew, SetupItem and the other internal members.
        /// </summary>
        public DemandModule(IMvcHandler mvc, string userProxyName)
        {
            this.mvc = mvc;
            this.userProxyName = userProxyName;
            this.DemandProxy = new DemandProxy();
            this.mvc.ModelHandler.RegisterModelProxy(this.DemandProxy);
            this.mvc.GetController().RegisterCommand(DemandCancelNotification.ID, new DemandCancelCommand(this));
            this.mvc.GetController().RegisterCommand(DemandExpireNotification.ID, new DemandExpireCommand(this));
            this.mvc.GetController().RegisterCommand(DemandIncreaseExecutedNotification.ID, new DemandIncreaseExecutedCommand(this));
            this.mvc.GetController().RegisterCommand(DemandRenewNotification.ID, new DemandRenewCommand(this));
            this.mvc.GetController().RegisterCommand(DemandSetupItemNotification.ID, new DemandSetupItemCommand(this));
            this.mvc.GetController().RegisterCommand(DemandSetViewStateNotification.ID, new DemandSetViewStateCommand(this));
            this.mvc.GetController().RegisterCommand(DemandStartupNotification.ID, new DemandStartupCommand(this));
        }
        
        /// <summary>
        /// Looks the proxy up by name on each call; the as-cast yields null if the registered proxy
        /// is not an IUserProxy, and the callers dereference the result without checking.
        /// </summary>
        internal IUserProxy A()
        {
            return this.mvc.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
        }
        
        /// <summary>
        /// Unregisters the commands listed below by their notification IDs, then removes the
        /// DemandProxy from the model handler.
        /// </summary>
        public void Dispose()
        {
            this.mvc.GetController().RemoveCommand(new string[]
                        {
                            DemandRenewNotification.ID,
                            DemandSetupItemNotification.ID,
                            DemandSetViewStateNotification.ID,
                            DemandStartupNotification.ID
                        });
            this.mvc.ModelHandler.RemoveModelProxy<Life.Model.DemandProxy>();
        }
        
        /// <summary>
        /// One candidate for selection: an offer at one level step above its start level, with its
        /// score and the Count and Share sent with the booked offer. Count and Share keep their
        /// defaults of 1 for the step at the start level itself.
        /// </summary>
        private sealed class MarketPlaceOfferScore
        {
            public MarketPlaceOfferDefinition MarketPlaceOfferDefinition;
            
            public double Score;
            
            public float Share = 1f;
            
            public ushort Count = 1;
        }
        
        // Definition of an entry that can be choosen for the market place
        private sealed class MarketPlaceOfferDefinition
        {
            public readonly OfferDefinition OfferDefinition;
            
            public readonly int StartLevel;

            public readonly int LevelCap = 40;

            /// <summary>
            /// First() throws InvalidOperationException when the definition has no progression
            /// requirement, so every market place offer needs one. LevelCap is then replaced by
            /// definition.Limit.
            /// </summary>
            public MarketPlaceOfferDefinition(OfferDefinition definition)
            {
                this.OfferDefinition = definition;
                this.StartLevel = (int)(from r in definition.RequirementsList
                                        where r.Family == Family.RequirementProgression
                                        select r).First().MinimumAmount;
                this.LevelCap = definition.Limit;
            }
        }
        
        public static StreamWriter BalancingFile;
        
        internal void Startup()
        {
            // When the item manager holds no items, B() asks for a first demand to be booked
            // before behaviours are registered.
            if (0 == this.A().ItemManager.m().Count)
            {
                this.B();
            }

            // Custom demands are skipped; each other demand gets its own DemandDefaultBehaviour
            // bound to the controller.
            foreach (DemandItem item in this.A().ItemManager.m().Where(c => Family.DemandCustom != c.Definition.Family))
            {
                this.mvc.GetController().SendNotification(new BehaviourRegisterDemandNotification {
                                    DemandItem = item, 
                                    Behaviour = new DemandDefaultBehaviour {
                                                    Controller = this.mvc.GetController()
                                                }
                                });
            }
        }
        /// <summary>
        /// Books the first demand definition that is not custom; with none available it returns
        /// without sending anything. The booked item reaches OnDemandBooked through the callback.
        /// </summary>
        internal void B()
        {
            DemandDefinition demandDefinition = (from c in this.A().ItemManager.Definitions.Demands.Entries where c.Family != Family.DemandCustom select c).FirstOrDefault();
            if (null == demandDefinition)
            {
                return;
            }

            this.mvc.GetController().SendNotification(new PlayerBookNotification
                                {
                                    DefinitionId = demandDefinition.X, 
                                    Callback = this.OnDemandBooked
                                });
        }
        
        internal void Renew(DemandItem item, long t, long l)
        {
            // The new absence start is ItemManager.a() minus the time past the old finish, modulo
            // the old cycle length (absence plus running), so it lines up with a cycle boundary.
            // Example: a()=1030, finish 700, cycle 100+50=150: 330 % 150 = 30, start = 1000.
            // Before the finish the remainder is negative: a()=600 gives -100, start = 700. A
            // cycle length of zero throws DivideByZeroException.
            long diff = this.A().ItemManager.a() - item.DemandTimeFinish;
            diff %= item.AbsenceDuration + item.RunningDuration;
            diff = this.A().ItemManager.a() - diff;
            item.AbsenceTimeStarted = diff;
            // New durations are set only after the old ones were used for the modulo above.
            item.AbsenceDuration = t;
            item.RunningDuration = l;
            item.DemandTimeStart = item.AbsenceTimeStarted + item.AbsenceDuration;
            item.DemandTimeFinish = item.DemandTimeStart + item.RunningDuration;
            item.DemandTimeFinished = 0;
            // Old offers are cleared first so GenerateOffers refills the list; its boolean result
            // is not checked here.
            this.ClearOffers(item);
            this.GenerateOffers(item);

            foreach (DemandOfferItem entry in item.Offers)
            {
                OfferDefinition definition = this.A().ItemManager.Definitions.Offers.A(entry.DemandOfferDefinitionId);
                this.mvc.GetController().SendNotification(new OfferCreateSingleNotification {
                                    Definition = definition, 
                                    Count = entry.Count, 
                                    Share = entry.Share, 
                                    Callback = offer => entry.ScenarioOffer = offer
                                });
            }
        }

        internal void SetupItem(DemandItem item, long t, long l)
        {
            // Offers are generated only for a demand with an empty offer list; if generation
            // fails, the time window is left unset as well.
            if (0 == item.Offers.Count())
            {
                bool success = this.GenerateOffers(item);
                if (!success)
                {
                    return;
                }
            }

            // Times are set only when the absence start is zero or less, so a demand that already
            // has a schedule keeps it.
            if (0 >= item.AbsenceTimeStarted)
            {
                item.AbsenceTimeStarted = this.A().ItemManager.a();
                item.AbsenceDuration = t;
                item.RunningDuration = l;
                item.DemandTimeStart = item.AbsenceTimeStarted + item.AbsenceDuration;
                item.DemandTimeFinish = item.DemandTimeStart + item.RunningDuration;
            }

            foreach (DemandOfferItem entry in item.Offers)
            {
                OfferDefinition definition = this.A().ItemManager.Definitions.Offers.A(entry.DemandOfferDefinitionId);
                this.mvc.GetController().SendNotification(new OfferCreateSingleNotification {
                                    Definition = definition, 
                                    Count = entry.Count, 
                                    Share = entry.Share, 
                                    Callback = offer => entry.ScenarioOffer = offer
                                });
            }
        }

        /// <summary>
        /// Removes the head entry until the list is empty.
        /// </summary>
        private void ClearOffers(DemandItem item)
        {
            while (0 < item.Offers.Count())
            {
                item.Offers.Remove(item.Offers.First);
            }
        }

        private bool GenerateOffers(DemandItem item)
        {
            // When item.Definition.A(item.Manager) is false, nothing is generated and the caller
            // is told so.
            if (!item.Definition.A(item.Manager))
            {
                return false;
            }
            
            uint levelDefintionId = 100;
            uint rarityDefinitionId = 12;
            int levelSpread = 6;
            // level is the amount held for definition 100, compared with each offer's start level
            // and limit below.
            long level = this.A().ItemManager.C().GetItemAmount(levelDefintionId);
            IEnumerable<OfferDefinition> offerDefinitions = from c in this.A().ItemManager.Definitions.Offers.Entries
                                                            where Family.OfferMarketPlace == c.Family
                                                            select c;
            int supportCount = 0;
            SafeAutoDictionary<RootDefinition, RandomList<MarketPlaceOfferScore>> scoreDefinitions = new SafeAutoDictionary<RootDefinition, RandomList<MarketPlaceOfferScore>>();
            
            // Only market place offers whose c() contains this demand's definition and whose
            // A(ItemManager) check passes are scored.
            foreach (OfferDefinition offerDefinition in offerDefinitions.Where(c => c.c().Any(root => root == item.Definition) && c.A(this.A().ItemManager)))
            {
                MarketPlaceOfferDefinition marketPlaceOfferDefinition = new MarketPlaceOfferDefinition(offerDefinition);
                long diff = level - marketPlaceOfferDefinition.StartLevel;
                long diffCap = Math.Max(0, level - marketPlaceOfferDefinition.LevelCap);
                // Levels run from StartLevel to LevelCap, and the break below stops at the current
                // level. Any level at or below the current one gives a candidate, so diff is never
                // negative for a candidate.
                for (int l = marketPlaceOfferDefinition.StartLevel; l <= marketPlaceOfferDefinition.LevelCap; l++)
                {
                    // Cast throws if an entry is not a ChargeDefinition, and Single requires
                    // exactly one.
                    ChargeDefinition currency = marketPlaceOfferDefinition.OfferDefinition.d().Cast<ChargeDefinition>().Single();
                    int i = l - marketPlaceOfferDefinition.StartLevel;
                    if (0 > level - l)
                    {
                        break;
                    }
                    
                    MarketPlaceOfferScore marketPlaceOfferScore = new MarketPlaceOfferScore();
                    // Count rises by one per level step: 1 at the start level, 2 one step above.
                    marketPlaceOfferScore.Count = (ushort)(1
                            + i
                            );
                    if (0 < i)
                    {
                        float unit = currency.feeAmount / 1.15f;
                        uint maxOffers = marketPlaceOfferDefinition.OfferDefinition.bA;
                        // unit cancels out, so Share = 1.15^i * (maxOffers + 1 - 0.1*l) /
                        // maxOffers / Count. Example: StartLevel 5, l=6, i=1, maxOffers 10: 1.15 *
                        // 10.4 / 10 / 2 ≈ 0.598.
                        marketPlaceOfferScore.Share = (float)((double)unit
                                * Math.Pow(1.15f, i)
                                / unit
                                * (maxOffers + (1f - l * 0.1f)))
                                / (float)maxOffers / marketPlaceOfferScore.Count;
                    }
                    marketPlaceOfferScore.MarketPlaceOfferDefinition = marketPlaceOfferDefinition;
                    // Four parts capped at 20, 45, 20 and 15 add up to at most 100. Example: fee
                    // 30 gives 20; level 15 with StartLevel 5 gives 22.5; level below LevelCap
                    // gives 0; l=8 gives 4.5; score 47.
                    double offerCurrency = Math.Min(1, currency.feeAmount / 15d) * 20;
                    double offerDistanceToCurPlayer = Math.Min(1, diff / 20d) * 45;
                    double offerTotalDistanceToCurPlayer = Math.Min(1, diffCap / 20d) * 20;
                    double offerDistanceToOfferMin = Math.Min(1, (l - marketPlaceOfferDefinition.StartLevel) / 10d) * 15;
                    marketPlaceOfferScore.Score = offerCurrency + offerDistanceToCurPlayer + offerTotalDistanceToCurPlayer + offerDistanceToOfferMin;
                    
                    // Candidates are grouped by offerDefinition.B(); only the group for resource
                    // 12 is used for selection below.
                    scoreDefinitions[offerDefinition.B()].Add(marketPlaceOfferScore);
                    ++supportCount;
                }
            }

            if (0 == scoreDefinitions.Count())
            {
                return false;
            }

            // Min and Max below need at least one entry in this group.
            RandomList<MarketPlaceOfferScore> r = scoreDefinitions[this.A().ItemManager.Definitions.Resources.A(rarityDefinitionId)];
            r.SortByPropability();
            double totalScoreMin = r.Min(c => c.Score);
            double totalScoreMax = r.Max(c => c.Score);
            double totalScoreDiff = totalScoreMax - totalScoreMin;
            float rnd = RandomHelper.NextFloat();
            double A = 0.03;
            double B = 0.97;
            // The budget is the minimum score plus a random fraction between 0.03 and 0.97 of the
            // score range, times levelSpread. Example: scores 20..60, rnd 0.5: 20 + 0.5*40*6 =
            // 140.
            double totalScore = totalScoreMin + (A + Math.Pow(rnd, 1) * (B - A)) * (totalScoreMax - totalScoreMin) * levelSpread;
            List<MarketPlaceOfferScore> selectedOfferScores = new List<MarketPlaceOfferScore>();
            // Runs at most levelSpread (6) rounds, each taking one slice of the budget and picking
            // one offer.
            for (int index = levelSpread; index > 0; index--)
            {
                double current;
                if (1 != index)
                {
                    // Lower bound of the slice: with budget 140 and max 60, tt is about 2.33, so
                    // at index 6 prec is the minimum score 20. The slice is drawn between 20 and
                    // min(140, 60) = 60, and the budget drops by it, not below 0.
                    double tt = totalScore / totalScoreMax;
                    double prec = totalScoreMin + Math.Max(0, tt - index) * totalScoreDiff;
                    current = RandomHelper.Between(prec, Math.Min(totalScore, totalScoreMax));
                    totalScore = Math.Max(0, totalScore - current);
                }
                else
                {
                    // The last round takes whatever budget remains.
                    current = totalScore;
                }
                MarketPlaceOfferScore entry = null;
                double distance = double.MaxValue;
                // Candidates sharing an OfferDefinition with an earlier pick are excluded, so one
                // offer is never chosen twice at different levels.
                IEnumerable<MarketPlaceOfferScore> availableScoreDefinitions = r.Where(c => !selectedOfferScores.Any(d => d.MarketPlaceOfferDefinition.OfferDefinition == c.MarketPlaceOfferDefinition.OfferDefinition));
                IEnumerable<MarketPlaceOfferScore> availableScoreDefinitions2 = availableScoreDefinitions.Where(c => !selectedOfferScores.Any(d => c.MarketPlaceOfferDefinition.OfferDefinition == d.MarketPlaceOfferDefinition.OfferDefinition));
                if (0 < availableScoreDefinitions2.Count())
                {
                    availableScoreDefinitions = availableScoreDefinitions2;
                }
                // Picks the candidate whose score is closest to the slice; ties keep the earlier
                // one since the comparison is strict.
                foreach (MarketPlaceOfferScore candidate in availableScoreDefinitions)
                {
                    double candidateDistance = Math.Abs(current - candidate.Score);
                    if (candidateDistance < distance)
                    {
                        entry = candidate;
                        distance = candidateDistance;
                    }
                }
                // Stops early once every offer definition has been used.
                if (null == entry)
                {
                    break;
                }
                selectedOfferScores.Add(entry);
            }

            foreach (MarketPlaceOfferScore entry in selectedOfferScores)
            {
                // Books one item per selected offer; the callback expects exactly one
                // DemandOfferItem, fills in the offer's definition, count and share, and appends
                // it to the demand's offers.
                this.mvc.GetController().SendNotification(new PlayerBookNotification
                                    {
                                        DefinitionId = 9365,
                                        Silent = true,
                                        Callback = items =>
                                        {
                                            DemandOfferItem offerItem = items.Cast<DemandOfferItem>().Single();
                                            offerItem.DemandOfferDefinitionId = entry.MarketPlaceOfferDefinition.OfferDefinition.X;
                                            offerItem.Count = entry.Count;
                                            offerItem.Share = entry.Share;
                                            item.Offers.AddItem(offerItem);
                                        }
                                    });
            }

            // The reward threshold uses the selected candidates' scores, so it does not wait for
            // the booking callbacks.
            double selectedScoresTotalScore = 0;
            selectedOfferScores.ForEach(c => selectedScoresTotalScore += c.Score);
            SortedDictionary<double, RewardDefinition> rewards = new SortedDictionary<double, RewardDefinition>();
            foreach (KeyValuePair<RewardDefinition, double> reward in item.Definition.B())
            {
                // Rewards are keyed by their value; two rewards with the same value make Add throw
                // ArgumentException.
                rewards.Add(reward.Value, reward.Key);
            }

            // Walks from the highest key down and takes the first reward whose key is below the
            // total and whose A(item.Manager) check passes. First throws InvalidOperationException
            // when none qualifies.
            KeyValuePair<double, RewardDefinition> selectedReward = rewards.Reverse().First(c => c.Key < selectedScoresTotalScore && c.Value.A(item.Manager));
            this.mvc.GetController().SendNotification(new PlayerRewardsNotification
                                    {
                                        ParentItem = item,
                                        RewardDefinitions = new RewardDefinition[] { selectedReward.Value },
                                        RewardType = RewardDefinition.RewardType.Upfront
                                    });

            return true;
        }
        
        /// <summary>
        /// Expects the booking to return exactly one DemandItem and passes it to DemandProxy.A.
        /// </summary>
        private void OnDemandBooked(IList<RootItem> c)
        {
            DemandItem entry = c.Cast<DemandItem>().Single();
            this.DemandProxy.A(entry);
        }
    }
}
