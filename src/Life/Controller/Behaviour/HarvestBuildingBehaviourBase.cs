/*
 * Builds the behaviour-tree nodes that move a harvest building through construction, destruction,
 * timed production cycles, harvesting and repair. Every node reads and writes the
 * HarvestBuildingItem taken from the TileObjectBehaviourContext, together with its events and
 * current timestamp. Decorators nest conditions, choices, sequences and actions so that each tick
 * walks down to the branch matching the item's values and pending events. The shown nodes keep no
 * state of their own, so all progress lives in the item between ticks. Timestamps are handled as
 * DateTime ticks, and the CN and CO durations are added in seconds.
 */
using System;
using Common.Linq;
using Common.Tree;
using Common.Utility;
using Life.Model;
using Life.Controller.Module;
using Life.Model.Data;

namespace Life.Controller.Behaviour
{
    abstract partial class HarvestBuildingBehaviourBase : TileObjectBehaviourBase
    {
        /// <summary>
        /// Runs only while IsUnconstructedCondition passes. If construction is already under way,
        /// any boost is applied and completion is then checked. Otherwise construction starts and
        /// the start reward is granted, followed by the same completion check, so completion can be
        /// detected on the very tick construction starts. c is the view state shown once
        /// construction finishes.
        /// </summary>
        protected sealed class ConstructAndRepairDecorator : Decorator<TileObjectBehaviourContext>
        {
            public ConstructAndRepairDecorator(HarvestBuildingBehaviourBase b, TileObjectViewState c)
                : base(new IsUnconstructedCondition(
                    b, 
                    new IsConstructingChoice(
                        b, 
                        new Sequence<TileObjectBehaviourContext>(
                            new ConstructBoostDecoratorContinue(b), 
                            new FinishConstructionAndRepairSelector(b, c)), 
                        new Sequence<TileObjectBehaviourContext>(
                            new ConstructStartAction(b),
                            new ConstructStartRewardDecoratorContinue(b), 
                            new FinishConstructionAndRepairSelector(b, c)))))
            {
            }
        }

        /// <summary>
        /// When construction is finished, it stops construction, grants the finish reward (d is
        /// passed on to that reward node), runs RepairStopAction and switches to view state c.
        /// Until then it keeps the Constructing view. d defaults to true, and the shown callers
        /// leave it at that default.
        /// </summary>
        sealed class FinishConstructionAndRepairSelector : PrioritySelector<TileObjectBehaviourContext>
        {
            public FinishConstructionAndRepairSelector(HarvestBuildingBehaviourBase b, TileObjectViewState c, bool d = true)
                : base(new IsConstructFinishCondition(b,
                            new Sequence<TileObjectBehaviourContext>(
                            new ConstructStopAction(b), 
                            new ConstructFinishRewardDecoratorContinue(b, d),
                            new RepairStopAction(b), 
                            new SetViewStateDecoratorContinue(b, c))), 
                       new SetViewStateDecoratorContinue(b, TileObjectViewState.Constructing))
            {
            }
        }

        /// <summary>
        /// Active only while destructing. A remove event cancels destruction and restarts
        /// production from the current timestamp (Source.None). Otherwise any boost applies first.
        /// Once finished, the view switches to Destructed before the finish reward and
        /// DestructStopAction run; until then the view shows Destructing.
        /// </summary>
        protected sealed class DestructRunningAndProduceDecorator : Decorator<TileObjectBehaviourContext>
        {
            public DestructRunningAndProduceDecorator(HarvestBuildingBehaviourBase b)
                : base(new IsDestructingCondition(
                    b, 
                    new PrioritySelector<TileObjectBehaviourContext>(
                        new IsRemoveEventCondition(
                            new Sequence<TileObjectBehaviourContext>(
                                new DestructResetAction(b), 
                                new ProduceRestartAction(b, ProduceRestartAction.Source.None))), 
                        new Sequence<TileObjectBehaviourContext>(
                            new DestructBoostDecoratorContinue(b),
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new IsDestructFinishCondition(
                                    b, 
                                    new Sequence<TileObjectBehaviourContext>(
                                        new SetViewStateDecoratorContinue(b, TileObjectViewState.Destructed),
                                        new DestructFinishRewardDecoratorContinue(b),
                                        new DestructStopAction(b))),
                                new SetViewStateDecoratorContinue(b, TileObjectViewState.Destructing)))))
                    )
            {
            }
        }

        /// <summary>
        /// Runs a one-shot cycle. While D() is positive, boosts apply, and once the cycle is
        /// finished the harvest happens only on an apply event, followed by a stop and the Idle
        /// view; without that event the view waits in WaitForHarvestFull. When D() is not positive,
        /// nothing starts until a start-production event arrives, and the start then comes from the
        /// current timestamp.
        /// </summary>
        protected sealed class ProductionSingleDecorator : Decorator<TileObjectBehaviourContext>
        {
            public ProductionSingleDecorator(HarvestBuildingBehaviourBase b)
                : base(new IsProducingChoice(
                    b,
                    new Sequence<TileObjectBehaviourContext>(
                        new ProduceBoostAction(b),
                        new PrioritySelector<TileObjectBehaviourContext>(
                            new IsProduceFinishCondition(b,
                                new PrioritySelector<TileObjectBehaviourContext>(
                                    new IsApplyEventCondition(
                                        new Sequence<TileObjectBehaviourContext>(
                                            new ProduceHarvestAndRewardsAction(b),
                                            new ProduceStopAction(b),
                                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Idle))),
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestFull))),
                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Producing))), 
                    new PrioritySelector<TileObjectBehaviourContext>(
                        new IsStartProductionEventCondition(
                            new ProductionStartSequence(b, ProduceRestartAction.Source.None)),
                         new SetViewStateDecoratorContinue(b, TileObjectViewState.Idle))))
            {
            }
        }

        protected sealed partial class ProductionLoopDecorator : Decorator<TileObjectBehaviourContext>
        {
            /// <summary>
            /// Like the never-broken loop, but each harvest may break the building (BecomeBrokenChoice with
            /// chance d); a broken one is reset to wait for repair (RepairDecorator), else the next cycle starts.
            /// </summary>
            public ProductionLoopDecorator(HarvestBuildingBehaviourBase b, float c, double d)
                : base(new IsNotHarvestedCondition(b, new IsProducingChoice(b,
                    new Sequence<TileObjectBehaviourContext>(
                        new PrioritySelector<TileObjectBehaviourContext>(new IsProduceFinishCondition(b, null), new ProduceBoostAction(b)),
                        new PrioritySelector<TileObjectBehaviourContext>(
                            new Sequence<TileObjectBehaviourContext>(new IsReadyForHarvestCondition(b, c, null), new IsApplyEventCondition(
                                new Sequence<TileObjectBehaviourContext>(new ProduceHarvestAndRewardsAction(b),
                                    new Choice<TileObjectBehaviourContext>(IsLongRunning, Harvested(b, 1, 3, d), Harvested(b, 3, 13, d))))),
                            new IsProduceFinishCondition(b, new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestFull)),
                            new IsReadyForHarvestCondition(b, c, new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestHalf)),
                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Producing))),
                    new ProductionStartSequence(b, ProduceRestartAction.Source.Constructing))))
            {
            }

            /// <summary>
            /// Decides after a harvest whether the building breaks. The true branch zeroes the
            /// repair values through RepairResetAction with meter 0u, so no book notification is
            /// sent, and shows WaitForRepair. The false branch restarts production from J()
            /// (Source.Harvest). min and max bound the P() counter compared in BecomeBrokenChoice.
            /// </summary>
            private static Composite<TileObjectBehaviourContext> Harvested(HarvestBuildingBehaviourBase b, int min, int max, double d)
            {
                return new BecomeBrokenChoice(min, max, d,
                    new Sequence<TileObjectBehaviourContext>(new RepairResetAction(b, 0u), new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForRepair)),
                    new ProductionStartSequence(b, ProduceRestartAction.Source.Harvest));
            }

            /// <summary>
            /// Returns true when CN is at least 900 and CO is non-negative. For example, CN = 1200
            /// with CO = 60 selects the 1..3 break window, while CN = 600 selects the 3..13 window,
            /// letting shorter cycles run more harvests before a break becomes possible.
            /// </summary>
            private static bool IsLongRunning(TileObjectBehaviourContext a)
            {
                return 900f <= a.GetItem<HarvestBuildingItem>().B().CN
                    && 0f <= a.GetItem<HarvestBuildingItem>().B().CO;
            }
        }

        /// <summary>
        /// Same tree as ProductionLoopDecorator but without the break roll: a harvest immediately
        /// restarts production from J(). The first selector lets boosts apply only while the cycle
        /// is unfinished. In the harvest selector, Full must come before Half, because a finished
        /// cycle also passes the readiness check whenever c is at most 1.
        /// </summary>
        protected sealed class ProductionLoopNeverBrokenDecorator : Decorator<TileObjectBehaviourContext>
        {
            public ProductionLoopNeverBrokenDecorator(HarvestBuildingBehaviourBase b, float c)
                : base(new IsNotHarvestedCondition(
                    b,
                    new IsProducingChoice(
                        b,
                        new Sequence<TileObjectBehaviourContext>(
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new IsProduceFinishCondition(b, null),
                                new ProduceBoostAction(b)),
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new Sequence<TileObjectBehaviourContext>(
                                    new IsReadyForHarvestCondition(b, c, null),
                                    new IsApplyEventCondition(
                                        new Sequence<TileObjectBehaviourContext>(
                                            new ProduceHarvestAndRewardsAction(b),
                                            new ProductionStartSequence(b, ProduceRestartAction.Source.Harvest)))),
                                new IsProduceFinishCondition(b,
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestFull)),
                                new IsReadyForHarvestCondition(b, c,
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestHalf)),
                                new SetViewStateDecoratorContinue(b, TileObjectViewState.Producing))),
                        new ProductionStartSequence(b, ProduceRestartAction.Source.Constructing))))
            {
            }
        }

        /// <summary>
        /// Runs a single production cycle and then downgrades. After the harvest on an apply event,
        /// the view becomes Destructed and DowngradeBehaviourAction runs in place of a restart.
        /// Before the harvest it shows the same Full, Half and Producing views as the loop
        /// decorators.
        /// </summary>
        protected sealed class ProductionDecayLoopDecorator : Decorator<TileObjectBehaviourContext>
        {
            public ProductionDecayLoopDecorator(HarvestBuildingBehaviourBase b, float c)
                : base(new IsNotHarvestedCondition(
                    b,
                    new IsProducingChoice(
                        b,
                        new Sequence<TileObjectBehaviourContext>(
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new IsProduceFinishCondition(b, null),
                                new ProduceBoostAction(b)),
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new Sequence<TileObjectBehaviourContext>(
                                    new IsReadyForHarvestCondition(b, c, null),
                                    new IsApplyEventCondition(
                                        new Sequence<TileObjectBehaviourContext>(
                                            new ProduceHarvestAndRewardsAction(b), 
                                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Destructed), 
                                            new DowngradeBehaviourAction(b)))),
                                new IsProduceFinishCondition(b,
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestFull)),
                                new IsReadyForHarvestCondition(b, c,
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForHarvestHalf)),
                                new SetViewStateDecoratorContinue(b, TileObjectViewState.Producing))),
                        new ProductionStartSequence(b, ProduceRestartAction.Source.Constructing))))
            {
            }
        }

        /// <summary>
        /// Restarts the cycle from the given source and then shows Producing. The destruct-removal
        /// path calls ProduceRestartAction directly and never reaches this Producing view change.
        /// </summary>
        protected sealed class ProductionStartSequence : Sequence<TileObjectBehaviourContext>
        {
            public ProductionStartSequence(HarvestBuildingBehaviourBase b, ProduceRestartAction.Source c)
                : base(
                    new ProduceRestartAction(b, c), 
                    new SetViewStateDecoratorContinue(b, TileObjectViewState.Producing))
            {
            }
        }

        protected sealed partial class IsStartProductionEventCondition : Condition<TileObjectBehaviourContext>
        {
            public IsStartProductionEventCondition(Composite<TileObjectBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// Passes when the context's C check for PlayfieldStartProductionEvent is true.
            /// ProduceRestartAction later fetches that same event through GetEvent.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return a.C<PlayfieldStartProductionEvent>();
            }
        }

        protected sealed partial class IsNotHarvestedCondition : Condition<TileObjectBehaviourContext>
        {
            public IsNotHarvestedCondition(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// The production loops run their child tree only while I() equals 0.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return 0 == a.GetItem<HarvestBuildingItem>().I();
            }
        }

        protected sealed partial class ProduceRestartAction : TreeAction<TileObjectBehaviourContext>
        {
            public ProduceRestartAction(HarvestBuildingBehaviourBase b, Source source)
                : base(a => Execute(a, source))
            {
            }

            /// <summary>
            /// Selects where ProduceRestartAction takes the cycle start from. None uses the current
            /// timestamp, Harvest uses J(), Repairing uses H() and Constructing uses the
            /// TileObjectItem's o().
            /// </summary>
            public enum Source
            {
                None,
                Harvest,
                Repairing,
                Constructing
            }

            /// <summary>
            /// Sets c to the chosen start and then sets b to E() plus CN seconds. For example, with
            /// E() at tick T and CN = 600, b receives T + 6,000,000,000 ticks (10,000,000 ticks per
            /// second). E() is read after c(earliestStart) has run, so keep this order.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a, Source source)
            {
                var x = a.GetEvent<PlayfieldStartProductionEvent>();
                // The producing building is taken from the start-production event when one exists;
                // otherwise it is cleared to null.
                a.GetItem<HarvestBuildingItem>().A(
                    x == null ? null : x.HarvestBuildingItem);
                var earliestStart = a.GetUnixTimeStamp();
                switch (source)
                {
                    case Source.Harvest: earliestStart = a.GetItem<HarvestBuildingItem>().J(); break;
                    case Source.Repairing: earliestStart = a.GetItem<HarvestBuildingItem>().H(); break;
                    // The cast makes the call bind at compile time to TileObjectItem's o(), not to
                    // any HarvestBuildingItem member with that name.
                    case Source.Constructing: earliestStart = ((TileObjectItem)a.GetItem<HarvestBuildingItem>()).o(); break;
                }
                a.GetItem<HarvestBuildingItem>().c(earliestStart);
                a.GetItem<HarvestBuildingItem>().b(
                    new DateTime(a.GetItem<HarvestBuildingItem>().E())
                        .AddSeconds(a.GetItem<HarvestBuildingItem>().B().CN).Ticks);
                // g is set to 0 on every restart, whatever the source.
                a.GetItem<HarvestBuildingItem>().g(0L);
            }
        }

        protected sealed partial class ProduceResumeDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
        {
            public ProduceResumeDecoratorContinue(HarvestBuildingBehaviourBase b)
                : base(Evaluate, DecorateSuccess)
            {
            }

            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                // A previous cycle can be resumed only if an upgraded-from building exists and its end time
                // is positive.
                var lastHarvest = a.GetItem<HarvestBuildingItem>().T().OfType<HarvestBuildingItem>().FirstOrDefault();
                return null != lastHarvest && 0 < lastHarvest.D();
            }

            /// <summary>
            /// Copies the cycle fields (producer, start, end and harvest time) back from the upgraded-from building,
            /// so the cycle continues from where it was rather than starting again.
            /// </summary>
            private static void DecorateSuccess(TileObjectBehaviourContext a)
            {
                var lastHarvest = System.Linq.Enumerable.LastOrDefault(a.GetItem<HarvestBuildingItem>().T().OfType<HarvestBuildingItem>());
                a.GetItem<HarvestBuildingItem>().A(lastHarvest.p());
                a.GetItem<HarvestBuildingItem>().c(lastHarvest.E());
                a.GetItem<HarvestBuildingItem>().b(lastHarvest.D());
                a.GetItem<HarvestBuildingItem>().g(lastHarvest.I());
            }
        }

        protected sealed partial class IsProducingChoice : Choice<TileObjectBehaviourContext>
        {
            public IsProducingChoice(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> first, Composite<TileObjectBehaviourContext> second)
                : base(Evaluate, first, second)
            {
            }

            /// <summary>
            /// Takes the first (running) branch when D() is positive, and the start branch
            /// otherwise, including when D() is 0.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return 0 < a.GetItem<HarvestBuildingItem>().D();
            }
        }

        protected sealed partial class ProduceBoostAction : TreeAction<TileObjectBehaviourContext>
        {
            /// <summary>
            /// Does nothing unless a BoostEvent is present, which lets it sit unconditionally
            /// inside a selector.
            /// </summary>
            public ProduceBoostAction(HarvestBuildingBehaviourBase b)
                : base(a =>
                {
                    if (Check(a))
                        Execute(a);
                })
            {
            }

            private static bool Check(TileObjectBehaviourContext a)
            {
                return a.C<BoostEvent>();
            }

            /// <summary>
            /// Pulls b earlier by CN times the boost factor, starting from D(), but never before
            /// now. For example, with CN = 600 and a factor of 0.5 the target is D() minus 300 s;
            /// if that lies in the past, b gets the current timestamp instead. c then receives M()
            /// + 1 and i receives the current timestamp.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a)
            {
                var boostedProductionDuration = a.GetItem<HarvestBuildingItem>().B().CN *
                                                a.GetEvent<BoostEvent>().BoostFactor;

                a.GetItem<HarvestBuildingItem>().b(
                    Math.Max(new DateTime(a.GetItem<HarvestBuildingItem>().D()).AddSeconds(boostedProductionDuration * -1).Ticks, 
                        a.GetUnixTimeStamp()));

                a.GetItem<HarvestBuildingItem>().c(a.GetItem<HarvestBuildingItem>().M() + 1);
                a.GetItem<HarvestBuildingItem>().i(a.GetUnixTimeStamp());
            }
        }

        protected sealed partial class IsProduceFinishCondition : Condition<TileObjectBehaviourContext>
        {
            public IsProduceFinishCondition(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// Counts as finished once the current timestamp reaches D(). A D() of 0 would count as
            /// finished at once, but in every shown tree IsProducingChoice keeps that case out of
            /// this branch.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return a.GetUnixTimeStamp() >= a.GetItem<HarvestBuildingItem>().D();
            }
        }

        protected sealed partial class IsReadyForHarvestCondition : Condition<TileObjectBehaviourContext>
        {
            public IsReadyForHarvestCondition(HarvestBuildingBehaviourBase b, float mininumCapacityFactor, Composite<TileObjectBehaviourContext> child)
                : base(a => Evaluate(a, mininumCapacityFactor), child)
            {
            }

            /// <summary>
            /// The ready point is D() minus (1 − factor) × CN seconds. With CN = 1000 and a factor
            /// of 0.7 it falls 300 s before D(). The monster behaviour passes 1.0, which makes the
            /// ready point equal to D().
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a, float mininumCapacityFactor)
            {
                var productionDuration = a.GetItem<HarvestBuildingItem>().B().CN;
                var elementWindow = new DateTime(a.GetItem<HarvestBuildingItem>().D())
                                        .AddSeconds(productionDuration * -1).AddSeconds(productionDuration * mininumCapacityFactor).Ticks;
                return a.GetUnixTimeStamp() >= elementWindow;
            }
        }

        protected sealed partial class ProduceStopAction : TreeAction<TileObjectBehaviourContext>
        {
            public ProduceStopAction(HarvestBuildingBehaviourBase b)
                : base(Execute)
            {
            }

            /// <summary>
            /// Clears b to 0 and then stores D() in g. D() is read after b(0L) has run, so keep
            /// this order.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a)
            {
                a.GetItem<HarvestBuildingItem>().b(0L);
                a.GetItem<HarvestBuildingItem>().g(a.GetItem<HarvestBuildingItem>().D());
            }
        }

        protected sealed partial class ProduceHarvestAndRewardsAction : TreeAction<TileObjectBehaviourContext>
        {
            /// <summary>
            /// Captures b so that Execute can send notifications through it.
            /// </summary>
            public ProduceHarvestAndRewardsAction(HarvestBuildingBehaviourBase b)
                : base(a => Execute(a, b))
            {
            }

            /// <summary>
            /// Rewards are sent only when B().B() has entries. The h stamp and the e(P() + 1)
            /// counter are updated even when that list is empty.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a, HarvestBuildingBehaviourBase behaviour)
            {
                if (0 < a.GetItem<HarvestBuildingItem>().B().B().Count)
                {
                    // A(timestamp) gives the reward factor. A value below 1 increments L() into b,
                    // and 1 or more increments K() into a.
                    var harvestFactor = a.GetItem<HarvestBuildingItem>().A(a.GetUnixTimeStamp());
                    if (harvestFactor < 1)
                    {
                        a.GetItem<HarvestBuildingItem>().b(a.GetItem<HarvestBuildingItem>().L() + 1);
                    }
                    else
                    {
                        a.GetItem<HarvestBuildingItem>().a(a.GetItem<HarvestBuildingItem>().K() + 1);
                    }
                    // The rewards are scaled by harvestFactor and tied to this item as their
                    // parent.
                    behaviour.a().SendNotification(
                        new PlayerRewardsNotification
                        {
                            RewardDefinitions = a.GetItem<HarvestBuildingItem>().B().B(),
                            Factor = harvestFactor,
                            ParentItem = a.GetItem<HarvestBuildingItem>()
                        });
                }
                a.GetItem<HarvestBuildingItem>().h(a.GetUnixTimeStamp());
                // In ProductionLoopDecorator, BecomeBrokenChoice runs right after this action, so
                // it compares the P() that has just been incremented here.
                a.GetItem<HarvestBuildingItem>().e(a.GetItem<HarvestBuildingItem>().P() + 1);
            }
        }

        protected sealed partial class BecomeBrokenChoice : Choice<TileObjectBehaviourContext>
        {
            public BecomeBrokenChoice(int minimumSuccessCount, int maximumSuccessCount, double chanceToSurvive, Composite<TileObjectBehaviourContext> first, Composite<TileObjectBehaviourContext> second)
                : base(a => Evaluate(a, minimumSuccessCount, maximumSuccessCount, chanceToSurvive), first, second)
            {
            }

            /// <summary>
            /// Never breaks while P() is at most minimumSuccessCount. Past that, two
            /// RandomHelper.Between draws set a threshold, and the building breaks when P() exceeds
            /// it. For example, with min 3, max 13 and chance 0.0769 the spread is 10 × 0.0769 =
            /// 0.769. The first draw then receives the bounds 3 and 3.769, and the second receives
            /// that result and 13.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a, int minimumSuccessCount, int maximumSuccessCount, double chanceToSurvive)
            {
                if (a.GetItem<HarvestBuildingItem>().P() <= minimumSuccessCount)
                {
                    return false;
                }

                var minimumSuccessChance = (maximumSuccessCount - minimumSuccessCount) * chanceToSurvive;
                var minimumSuccess = RandomHelper.Between(minimumSuccessCount, minimumSuccessCount + minimumSuccessChance);
                var chanceChangedToDecay = RandomHelper.Between(minimumSuccess, maximumSuccessCount);
                return a.GetItem<HarvestBuildingItem>().P() > chanceChangedToDecay;
            }
        }

        /// <summary>
        /// Active only while H() is 0. When G() is positive a repair is running: boosts apply, and
        /// once G() is reached the repair stops and production restarts from H(). Otherwise an
        /// apply event starts a repair. If offer 9275u is OK, it is booked and RepairAutoAction
        /// runs with the Idle view; else a timed repair of CO seconds starts. Without the event the
        /// view shows WaitForRepair.
        /// </summary>
        protected sealed class RepairDecorator : Decorator<TileObjectBehaviourContext>
        {
            public RepairDecorator(HarvestBuildingBehaviourBase b)
                : base(new IsUnrepairedCondition(b,
                        new IsRepairingChoice(b,
                            new Sequence<TileObjectBehaviourContext>(
                                new RepairBoostDecoratorContinue(b),
                                new PrioritySelector<TileObjectBehaviourContext>(
                                    new IsRepairFinishCondition(b, new Sequence<TileObjectBehaviourContext>(
                                                                        new RepairStopAction(b),
                                                                        new ProductionStartSequence(b, ProduceRestartAction.Source.Repairing))),
                                    new SetViewStateDecoratorContinue(b, TileObjectViewState.Repairing))),
                            new PrioritySelector<TileObjectBehaviourContext>(
                                new IsApplyEventCondition(
                                    new IsOfferStateChoice(b, 9275u, OfferState.OK,
                                        new Sequence<TileObjectBehaviourContext>(
                                            new BookOfferAction(b, 9275u), 
                                            new RepairAutoAction(b), 
                                            new RepairStartRewardDecoratorContinue(b), 
                                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Idle)),
                                        new Sequence<TileObjectBehaviourContext>(
                                            new RepairStartAction(b), 
                                            new RepairStartRewardDecoratorContinue(b), 
                                            new SetViewStateDecoratorContinue(b, TileObjectViewState.Repairing)))), 
                                new SetViewStateDecoratorContinue(b, TileObjectViewState.WaitForRepair)))))
            {
            }
        }

        protected sealed partial class IsUnrepairedCondition : Condition<TileObjectBehaviourContext>
        {
            public IsUnrepairedCondition(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// Repair handling applies only while H() equals 0.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return 0 == a.GetItem<HarvestBuildingItem>().H();
            }
        }

        protected sealed partial class IsRepairFinishCondition : Condition<TileObjectBehaviourContext>
        {
            public IsRepairFinishCondition(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// Counts as finished once the current timestamp reaches G().
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return a.GetUnixTimeStamp() >= a.GetItem<HarvestBuildingItem>().G();
            }
        }

        protected sealed partial class IsRepairingChoice : Choice<TileObjectBehaviourContext>
        {
            public IsRepairingChoice(HarvestBuildingBehaviourBase b, Composite<TileObjectBehaviourContext> first, Composite<TileObjectBehaviourContext> second)
                : base(Evaluate, first, second)
            {
            }

            /// <summary>
            /// Takes the running branch when G() is positive, and the start-a-repair branch
            /// otherwise.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return 0 < a.GetItem<HarvestBuildingItem>().G();
            }
        }

        protected sealed partial class RepairStartAction : TreeAction<TileObjectBehaviourContext>
        {
            public RepairStartAction(HarvestBuildingBehaviourBase b)
                : base(Execute)
            {
            }

            /// <summary>
            /// Sets e to now plus CO seconds and clears f to 0. For example, CO = 120 gives now +
            /// 1,200,000,000 ticks.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a)
            {
                var repairCompletionTime = new DateTime(a.GetUnixTimeStamp()).AddSeconds(a.GetItem<HarvestBuildingItem>().B().CO);
                a.GetItem<HarvestBuildingItem>().e(repairCompletionTime.Ticks);
                a.GetItem<HarvestBuildingItem>().f(0L);
            }
        }

        protected sealed partial class RepairBoostDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
        {
            public RepairBoostDecoratorContinue(HarvestBuildingBehaviourBase b)
                : base(Evaluate, DecorateSuccess)
            {
            }

            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return a.C<BoostEvent>();
            }

            /// <summary>
            /// Mirrors ProduceBoostAction for repairs. e becomes G() minus CO × factor seconds,
            /// never earlier than now, and d receives N() + 1.
            /// </summary>
            private static void DecorateSuccess(TileObjectBehaviourContext a)
            {
                var boostedRepairDuration = a.GetItem<HarvestBuildingItem>().B().CO *
                                            a.GetEvent<BoostEvent>().BoostFactor;

                a.GetItem<HarvestBuildingItem>().e(
                    System.Math.Max(new DateTime(a.GetItem<HarvestBuildingItem>().G()).AddSeconds(boostedRepairDuration * -1).Ticks,
                        a.GetUnixTimeStamp()));

                a.GetItem<HarvestBuildingItem>().d(a.GetItem<HarvestBuildingItem>().N() + 1);
            }
        }

        protected sealed partial class RepairStopAction : TreeAction<TileObjectBehaviourContext>
        {
            public RepairStopAction(HarvestBuildingBehaviourBase b)
                : base(Execute)
            {
            }

            /// <summary>
            /// Copies G() into f. Only a positive G() raises the TileObjectItem counter q() by one,
            /// so a call where G() is 0 leaves q() unchanged; that includes the call from
            /// FinishConstructionAndRepairSelector.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a)
            {
                a.GetItem<HarvestBuildingItem>().f(a.GetItem<HarvestBuildingItem>().G());
                if (0 < a.GetItem<HarvestBuildingItem>().G())
                {
                    var tileObjectItem = (TileObjectItem)a.GetItem<HarvestBuildingItem>();
                    // The cast binds a and q to TileObjectItem's members.
                    tileObjectItem.a(tileObjectItem.q() + 1);
                }
            }
        }

        protected sealed partial class RepairResetAction : TreeAction<TileObjectBehaviourContext>
        {
            public RepairResetAction(HarvestBuildingBehaviourBase b, uint meterDefinitionId)
                : base(a => Execute(a, b, meterDefinitionId))
            {
            }

            /// <summary>
            /// A nonzero meter id first sends a PlayerBookNotification. ProductionLoopDecorator
            /// passes 0u, so there it only sets d, e and f to zero; e is called with both a long
            /// zero and an int zero.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a, HarvestBuildingBehaviourBase behaviour, uint meterDefinitionId)
            {
                if (meterDefinitionId != 0u)
                {
                    behaviour.a().SendNotification(
                            new PlayerBookNotification { DefinitionId = meterDefinitionId });    
                }
                a.GetItem<HarvestBuildingItem>().d(0L);
                a.GetItem<HarvestBuildingItem>().e(0L);
                a.GetItem<HarvestBuildingItem>().f(0L);
                a.GetItem<HarvestBuildingItem>().e(0);
            }
        }

        protected sealed partial class RepairAutoAction : TreeAction<TileObjectBehaviourContext>
        {
            public RepairAutoAction(HarvestBuildingBehaviourBase b)
                : base(Execute)
            {
            }

            /// <summary>
            /// Sets e to the current timestamp rather than now plus CO; this runs right after the
            /// 9275u offer is booked.
            /// </summary>
            private static void Execute(TileObjectBehaviourContext a)
            {
                a.GetItem<HarvestBuildingItem>().e(a.GetUnixTimeStamp());
            }
        }    

        protected sealed partial class RepairStartRewardDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
        {
            public RepairStartRewardDecoratorContinue(HarvestBuildingBehaviourBase b)
                : base(Evaluate, a => DecorateSuccess(a, b))
            {
            }

            /// <summary>
            /// The start reward fires only while F() equals 0.
            /// </summary>
            private static bool Evaluate(TileObjectBehaviourContext a)
            {
                return 0 == a.GetItem<HarvestBuildingItem>().F();
            }

            private static void DecorateSuccess(TileObjectBehaviourContext a, HarvestBuildingBehaviourBase behaviour)
            {
                // Rewards from B().c() are sent at factor 1 only when that list has entries. d is
                // stamped with the current timestamp either way.
                if (0 < a.GetItem<HarvestBuildingItem>().B().c().Count)
                {
                    behaviour.a().SendNotification(
                        new PlayerRewardsNotification
                            {
                                RewardDefinitions = a.GetItem<HarvestBuildingItem>().B().c(),
                                Factor = 1,
                                ParentItem = a.GetItem<HarvestBuildingItem>()
                            });
                }
                a.GetItem<HarvestBuildingItem>().d(a.GetUnixTimeStamp());
            }
        }
    }
}
