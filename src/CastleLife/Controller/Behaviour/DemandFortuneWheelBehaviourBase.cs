/*
 * Runs a fortune wheel demand through a behaviour tree and draws random reward sets for it.
 * ExecuteBehaviourTree wraps the actor and the optional event in a new context. It builds the
 * subclass's tree the first time it is called and ticks that tree on every call. The nested
 * decorators test timing, event type, offer state and existing rewards on the context. The nested
 * actions act through controller notifications: they debit resources, create or execute offers,
 * and dismiss or grant rewards. RenewPossibleRewards and BookLoginMeterAction call RandomRewards
 * on the behaviour they were given to choose the rewards they grant.
 */
using System;
using System.Collections.Generic;
using Life.Model;
using Common.Tree;
using Common.Tree.Base;
using Common.Mvc;
using Common.Linq;
using Life.Model.Data;
using Life.Controller;
using Common.Math;
using Common.Utility;

namespace CastleLife.Controller.Behaviour
{
    public abstract class DemandFortuneWheelBehaviourBase : IBehaviourContainer
    {
        /// <summary>
        /// The nested actions reach this through the behaviour they hold and send their
        /// notifications with it.
        /// </summary>
        protected IController controller;

        /// <summary>
        /// Root of the tree, built on the first tick and then reused for every later tick of this
        /// instance.
        /// </summary>
        private Composite<DemandFortuneWheelContext> composite;

        /// <summary>
        /// Called on the first tick, and again only if it returned null.
        /// </summary>
        protected abstract Composite<DemandFortuneWheelContext> BuildTree();

        public DemandFortuneWheelBehaviourBase(IController clr)
        {
            this.controller = clr;
        }

        /// <summary>
        /// A fresh context is made on each call, so per-tick data lives in the context while the
        /// tree itself is shared across actors and calls.
        /// </summary>
        public void ExecuteBehaviourTree(IMvcHandler mvcHandler, IBehaviourActor actor, IBehaviourTreeEvent e = null)
        {
            // If the actor is not a DemandItem, the cast yields null; any node that dereferences
            // context.Demand() then throws NullReferenceException.
            var context = new DemandFortuneWheelContext(actor as DemandItem, e);

            if (this.composite == null)
            {
                this.composite = this.BuildTree();
            }

            this.composite.Tick(context);
        }

        /// <summary>
        /// Draws up to NumberOfRandomRewards rewards, with no repeats, from those whose
        /// requirements the item manager satisfies. The first slot favours heavier weights, and
        /// later slots take from the heaviest entries under a ceiling that shrinks as picks are
        /// made.
        /// </summary>
        public List<RewardDefinition> RandomRewards(RewardDefinition parentRewardDefinition, ItemManager itemManager, int rewardLevel=0)
        {
            int amount = ((int)parentRewardDefinition.NumberOfRandomRewards);
            Dictionary<RewardDefinition, double> buffer = new Dictionary<RewardDefinition, double>();
            double total = 0;
            double firstPickBorder = 0;

            // Only rewards whose requirements are satisfied enter buffer, and their weights are
            // summed into total.
            foreach(var reward in parentRewardDefinition.RandomRewards())
            {
                if(reward.Key.HasSatisfiedRequirements(itemManager))
                {
                    total+= reward.Value;
                    buffer.Add(reward.Key, reward.Value);
                }
            }
                                                            
            // Example: weights 10, 20 and 30 give a sum of 60, so firstPickBorder is 60/15+1 = 5
            // and total becomes 60/10+30 = 36.
            firstPickBorder = total/15 + 1;
            total = total/10 + 30;
            // Counts how many eligible rewards share each weight. For example, weights 10, 10 and
            // 20 give {10:2, 20:1}. The count for the top weight can widen the pick window below.
            SortedDictionary<double, int> possibleItems = new SortedDictionary<double, int>();
            foreach(var temp in buffer)
            {
                if(!possibleItems.ContainsKey(temp.Value))
                {
                    possibleItems.Add(temp.Value, 1);
                }
                else
                {
                    possibleItems[temp.Value]+=1;
                }
            }

            List<RewardDefinition> returnList = new List<RewardDefinition>(amount);

            Dictionary<RewardDefinition, double> possibleRandomRewards = new Dictionary<RewardDefinition, double>();
            List<RewardDefinition> possibleList = new List<RewardDefinition>();

            // Each pass fills one slot. A pass with no candidates returns early, so the list can
            // be shorter than amount.
            for(int i=0;i<amount;i++)
            {
                possibleRandomRewards.Clear();
                bool firstPick = false;

                if(i==0)
                {
                    firstPick=true;

                    // The first slot only considers rewards weighted strictly above
                    // firstPickBorder.
                    foreach(var reward in buffer.Where(Temp=>Temp.Value > firstPickBorder))
                    {
                        possibleRandomRewards.Add(reward.Key, reward.Value);
                    }
                }
                else
                {
                    double fillBorder = 0;
                    // The remaining total sets the weight ceiling for later slots. Continuing the
                    // example, 36 gives a ceiling of 9. If the first pick took the weight-30
                    // reward, total falls to 6, the ceiling becomes 4, nothing qualifies, and one
                    // reward is returned.
                    if(total < 35)
                    {
                        fillBorder = 4;
                    }
                    else if(total < 57)
                    {
                        fillBorder = 9;
                    }
                    else
                    {
                        fillBorder = 15;
                    }

                    // Later slots draw from the capped top window of the filtered list.
                    firstPick=false;

                    foreach(var reward in buffer.Where(Temp=>Temp.Value<= fillBorder))
                    {
                        possibleRandomRewards.Add(reward.Key, reward.Value);
                    }
                }

                possibleList.Clear();

                // Sorting by ascending weight puts the heaviest candidates last, which the window
                // index below relies on.
                foreach(var reward in possibleRandomRewards.OrderBy(Temp=>Temp.Value))
                {
                    possibleList.Add(reward.Key);
                }
                

                if(possibleRandomRewards.Count==0)
                {
                    return returnList;
                }
                // Window size is half of amount (truncated), widened to the number of rewards
                // sharing the top candidate weight. The lookup always finds its key, because every
                // candidate weight came from buffer and keys are never removed.
                var mostExpensiveRewardCappedLevel =MathFunctions.Max((int)(amount*0.5f), possibleItems[possibleRandomRewards.Max(Temp=>Temp.Value)]);
                int selectedIndex = 0;
                if(firstPick)
                {
                    // The first slot may land anywhere in the candidate list.
                    selectedIndex = RandomHelper.Between(0, possibleList.Count);
                }
                else
                {
                    // Later slots come from the last window entries. For example, 5 candidates
                    // with a window of 2 start at index 3. Max clamps the start to 0 when the
                    // window is larger than the list.
                    selectedIndex = RandomHelper.Between(MathFunctions.Max(0, possibleList.Count-mostExpensiveRewardCappedLevel), possibleList.Count);
                }

                if(possibleList.Count==0)
                {
                    return returnList;
                }
                
                var selectedReward = possibleList[selectedIndex];
                // Lowering the weight count, reducing total and removing the pick from buffer stop
                // it being drawn twice and lower the ceiling for later slots.
                possibleItems[buffer[selectedReward]] -=1;
                total-=buffer[selectedReward];
                buffer.Remove(selectedReward);

                
                returnList.Add(selectedReward);
                
            }

            return returnList;
        }

        /// <summary>
        /// Check is true once the timestamp reaches DurationTicks plus Duration. It is never true
        /// while DurationTicks is zero or below.
        /// </summary>
        protected class IsExpiredDecorator : Decorator<DemandFortuneWheelContext>
        {
            public IsExpiredDecorator(DemandFortuneWheelBehaviourBase behaviour, Composite<DemandFortuneWheelContext> child)
                : base(child)
            {
            }

            protected override bool Check(DemandFortuneWheelContext context)
            {
                return context.TimeStamp() >= (context.Demand().DurationTicks() + context.Demand().Duration()) && context.Demand().DurationTicks() > 0;
            }
        }

        /// <summary>
        /// Check is true once the timestamp reaches DurationTicks, and immediately when
        /// DurationTicks is zero.
        /// </summary>
        protected class IsRewardableDecorator : Decorator<DemandFortuneWheelContext>
        {
            public IsRewardableDecorator(Composite<DemandFortuneWheelContext> child)
                : base(child)
            {
            }

            protected override bool Check(DemandFortuneWheelContext context)
            {
                return context.TimeStamp() >= context.Demand().DurationTicks() || context.Demand().DurationTicks() == 0;
            }
        }

        /// <summary>
        /// Check is true only when the triggering event is an ExecuteEvent.
        /// </summary>
        protected class IsExecuteEventDecorator : Decorator<DemandFortuneWheelContext>
        {
            public IsExecuteEventDecorator(Composite<DemandFortuneWheelContext> child)
                : base(child)
            {
            }

            protected override bool Check(DemandFortuneWheelContext context)
            {
                return context.HasEvent<ExecuteEvent>();
            }
        }

        /// <summary>
        /// Check is false only for an ExecuteEvent carrying an OfferItem whose state is not OK. No
        /// event, or an event whose item is not an offer, passes.
        /// </summary>
        protected class IsOfferExecutable : Decorator<DemandFortuneWheelContext>
        {
            public IsOfferExecutable(Composite<DemandFortuneWheelContext> child)
                : base(child)
            {
            }

            protected override bool Check(DemandFortuneWheelContext context)
            {
                var offerEvent = context.GetEvent() as ExecuteEvent;

                return offerEvent == null || !(offerEvent.Item is OfferItem) || (offerEvent.Item as OfferItem).State == OfferState.OK;
            }
        }


        /// <summary>
        /// Check is true when the item manager holds no reward item whose parent id equals this
        /// demand's id.
        /// </summary>
        protected class IsPossibleRewardEmpty : Decorator<DemandFortuneWheelContext>
        {
            public IsPossibleRewardEmpty(Composite<DemandFortuneWheelContext> child)
                : base(child)
            {
            }

            protected override bool Check(DemandFortuneWheelContext context)
            {
                return context.Demand().ItemManager.AllRewardItem().Where((Temp)=> Temp.ParentId()==context.Demand().Id).Count()==0;
            }
        }

        protected class ResetDemandAction : TreeAction<DemandFortuneWheelContext>
        {
            protected override void Execute(DemandFortuneWheelContext context)
            {
                long day = TimeSpan.FromHours(24d).Ticks;
                var timeStamp = context.TimeStamp();
                // Rounds the timestamp up to a whole number of days in ticks. For example, 1.5
                // days becomes 2 days, while an exact day boundary stays unchanged. The result
                // becomes Activated, and ExpirationTime is set to one day of ticks.
                double resultRawTicks = Math.Ceiling(((double)timeStamp)/((double)day))*day;
                context.Demand().Activated = (long)(resultRawTicks);
                context.Demand().ExpirationTime = day;
            }
        }

        protected class ExecuteOfferAction : TreeAction<DemandFortuneWheelContext>
        {
            public ExecuteOfferAction(IController controller)
            {
                this.controller = controller;
            }

            public IController controller;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                // An execute notification is sent only for an ExecuteEvent whose item is an
                // OfferItem; otherwise nothing happens.
                var offerEvent = context.GetEvent() as ExecuteEvent;

                if(offerEvent != null && offerEvent.Item is OfferItem)
                {
                    this.controller.SendNotification(new OfferExecuteNotification{OfferItem = offerEvent.Item as OfferItem, Owner = context.Demand()});
                }
            }
        }

        protected class RenewPossibleRewards : TreeAction<DemandFortuneWheelContext>
        {
            public RenewPossibleRewards(DemandFortuneWheelBehaviour behaviourBase, uint rewardDefinitionId)
            {
                this.behaviourBase = behaviourBase;
                this.rewardDefinitionId = rewardDefinitionId;
            }

            public DemandFortuneWheelBehaviour behaviourBase;
            public uint rewardDefinitionId;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                // The demand's current rewards are dismissed silently before the new draw is
                // granted.
                behaviourBase.controller.SendNotification(new PlayerDismissRewardsNotification{ParentItem=context.Demand(), DoNotNotify=true, Silent=true});

                // Draws from the first capsule reward of the demand's definition that matches the
                // configured reward definition id.
                var list = behaviourBase.RandomRewards(context.Demand().Definition.CapsuleRewards().First((Temp) => Temp.RewardDefinitionId==this.rewardDefinitionId), context.Demand().ItemManager);

                behaviourBase.controller.SendNotification(new PlayerRewardsNotification { ParentItem = context.Demand(), RewardDefinitions = list, RewardType = RewardDefinition.RewardType.Upfront, DoNotNotify = true, Silent = false });
            }
        }
        
        protected class BookFortuneWheelCoinAction : TreeAction<DemandFortuneWheelContext>
        {
            public BookFortuneWheelCoinAction(IController controller, Family bookOfferFamily)
            {
                this.controller = controller;
                this.bookOfferFamily = bookOfferFamily;
            }

            public Family bookOfferFamily;
            public IController controller;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                // Takes the first offer definition in the configured family whose roots include
                // this demand's definition. If there is none, nothing is sent.
                var candidateOffer = context.Demand().Definition.OfferDefinitions().Where((Temp)=>Temp.Family==this.bookOfferFamily && Temp.Roots().Where((Root)=>Root == context.Demand().Definition).Count()>0).FirstOrDefault();

                if(candidateOffer!=null)
                {
                    this.controller.SendNotification(new OfferCreateSingleNotification{Definition=candidateOffer, Owner=context.Demand(), Callback=((OfferItem item)=> 
                    {
                        // Execution is chained into the creation callback, so it runs only once
                        // the offer item exists.
                        this.controller.SendNotification(new OfferExecuteNotification { Owner = context.Demand(), OfferItem= item });
                    })});
                }
            }
        }
        
        protected class RemoveRemainingCoinsAction : TreeAction<DemandFortuneWheelContext>
        {
            public RemoveRemainingCoinsAction(IController controller, uint fortuneWheelCoinDefinitionId)
            {
                this.controller = controller;
                this.fortuneWheelCoinDefinitionId = fortuneWheelCoinDefinitionId;
            }

            public uint fortuneWheelCoinDefinitionId;
            public IController controller;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                var item = context.Demand().ItemManager.AllResourceItem().ItemById(fortuneWheelCoinDefinitionId);

                if(item != null)
                {
                    // Debits the coin resource's whole quantity. Nothing is sent when the item
                    // manager has no such item.
                    controller.SendNotification(new PlayerDebitSingleNotification{ItemId=item.Id, Amount= item.Quantity});
                }
            }
        }


        protected class BookLoginMeterAction : TreeAction<DemandFortuneWheelContext>
        {
            public BookLoginMeterAction(DemandFortuneWheelBehaviour behaviourBase, uint meterRewardDefinitionId, uint meterDefinitionId, uint rewardDefinitionId)
            {
                this.behaviourBase = behaviourBase;
                this.meterRewardDefinitionId = meterRewardDefinitionId;
                this.meterDefinitionId = meterDefinitionId;
                this.rewardDefinitionId = rewardDefinitionId;
            }

            public DemandFortuneWheelBehaviour behaviourBase;
            public uint rewardDefinitionId;
            public uint meterDefinitionId;
            public uint meterRewardDefinitionId;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                // Performs the same dismiss-and-redraw as RenewPossibleRewards before handling the
                // login meter.
                behaviourBase.controller.SendNotification(new PlayerDismissRewardsNotification{ParentItem=context.Demand(), DoNotNotify=true, Silent=true});

                var list = behaviourBase.RandomRewards(context.Demand().Definition.CapsuleRewards().First((Temp) => Temp.RewardDefinitionId==this.rewardDefinitionId), context.Demand().ItemManager);

                behaviourBase.controller.SendNotification(new PlayerRewardsNotification { ParentItem = context.Demand(), RewardDefinitions = list, RewardType = RewardDefinition.RewardType.Upfront, DoNotNotify = true, Silent = false });

                var loginMeterItem = context.Demand().ItemManager.AllResourceItem().ItemById(meterDefinitionId);

                // A meter at 7 or more is debited in full; below that, or if absent, it is left
                // alone. The meter reward is granted afterwards in either case.
                if(loginMeterItem != null && loginMeterItem.Quantity >= 7)
                {
                    behaviourBase.controller.SendNotification(new PlayerDebitSingleNotification{ItemId=loginMeterItem.Id, Amount=loginMeterItem.Quantity});
                }

                behaviourBase.controller.SendNotification(new PlayerRewardsNotification { ParentItem = context.Demand(), RewardDefinitions = new RewardDefinition[]{context.Demand().Definition.CapsuleRewards().First((Temp) => Temp.RewardDefinitionId==this.meterRewardDefinitionId)} });
            }
        }

        protected class RemoveAllMetersAction : TreeAction<DemandFortuneWheelContext>
        {
            public RemoveAllMetersAction(IController controller, uint meterDefinitionId)
            {
                this.controller = controller;
                this.meterDefinitionId = meterDefinitionId;
            }

            public uint meterDefinitionId;
            public IController controller;

            protected override void Execute(DemandFortuneWheelContext context)
            {
                var item = context.Demand().ItemManager.AllResourceItem().ItemById(meterDefinitionId);

                // The debit and the demand cancellation both happen only when the meter item
                // exists; without it the demand stays active.
                if(item != null)
                {
                    this.controller.SendNotification(new PlayerDebitSingleNotification{ItemId=item.Id, Amount=item.Quantity});
                    this.controller.SendNotification(new DemandCancelNotification{DemandItem=context.Demand()});
                }
            }
        }
        
        protected sealed class RemoveBoughtMetersAction : TreeAction<DemandFortuneWheelContext>
        {
            public RemoveBoughtMetersAction(IController controller, uint boostBoughtMeterDefinitionId)
            {
                this.controller = controller;
                this.boostBoughtMeterDefinitionId = boostBoughtMeterDefinitionId;
            }

            public uint boostBoughtMeterDefinitionId;
            public IController controller;
            protected override void Execute(DemandFortuneWheelContext context)
            {
                var item = context.Demand().ItemManager.AllResourceItem().ItemById(boostBoughtMeterDefinitionId);

                if(item != null)
                {
                    // Debits the bought meter resource in full when present; otherwise nothing is
                    // sent.
                    controller.SendNotification(new PlayerDebitSingleNotification{Amount= item.Quantity, ItemId=item.Id});
                }
            }
        }
    }
}
