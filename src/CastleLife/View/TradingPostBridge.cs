/*
 * Holds the state of one trading-post demand and tells subscribers when it changes. The
 * constructor fixes the demand, best offer and chosen offer, since nothing else writes them. The
 * Set methods for rewards and selection store the new value first and then raise their event, so
 * handlers read current state. RaiseOnViewStateChangedEvent, SetOfferExecuted and Reset store
 * nothing and only raise events. Each event fires only when a handler is attached.
 */
using System;
using System.Collections.Generic;

using Common.Linq;

using Life.Model;

namespace CastleLife.View
{

    public class TradingPostBridge
    {

        #region Events

        /// <summary>
        /// Handlers always receive this bridge's own Demand with the state, so one handler can
        /// serve several bridges and still tell them apart.
        /// </summary>
        public event Action<DemandItem, DemandViewState> OnViewStateChangedEvent;

        public event Action<DemandItem> OnPublicRewardsChangedEvent;

        public event Action<DemandItem> OnHiddenRewardsChangedEvent;

        public event Action<DemandOfferItem> OnSelectedOfferChangedEvent;

        /// <summary>
        /// The gained sequence is passed on as given; the bridge keeps no copy of it, and Selected
        /// stays as it was.
        /// </summary>
        public event Action<DemandOfferItem, IEnumerable<Reward>> OnOfferExecutedEvent;

        public event Action OnResetEvent;

        #endregion

        #region ReadOnly

        /// <summary>
        /// Written only by the constructor, so it stays the same for the bridge's lifetime.
        /// </summary>
        public DemandItem Demand
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the same value as the Demand property, in method form.
        /// </summary>
        public DemandItem GetDemandItem() { return Demand; }

        /// <summary>
        /// The constructor sets this to null, so it reads null until SetSelected is called.
        /// </summary>
        public DemandOfferItem Selected
        {
            get;
            private set;
        }

        public OfferItem BestOffer
        {
            get;
            private set;
        }

        public OfferItem ChosenOffer
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays null until the first read or write of PublicRewards, and both of those create it.
        /// </summary>
        List<RewardDefinition.RewardStruct> publicRewards;

        /// <summary>
        /// Rewards producible to others
        /// </summary>

        public IEnumerable<RewardDefinition.RewardStruct> PublicRewards
        {
            get
            {
                if (publicRewards == null)
                {
                    publicRewards = new List<RewardDefinition.RewardStruct>();
                }
                // Returns through AsReadOnly() rather than the list itself, so callers never receive the
                // backing list; it is also created on first read, so an unset value reads as empty
                // instead of null.
                return publicRewards.AsReadOnly();
            }
            // Reuses the list by clearing and refilling it, so a read-only view taken earlier
            // shows the new contents: a view that held 3 rewards shows 2 after 2 are set. A null
            // value makes AddRange throw after the old entries are already cleared.
            private set
            {
                if (publicRewards == null)
                {
                    publicRewards = new List<RewardDefinition.RewardStruct>();
                }
                else
                {
                    publicRewards.Clear();
                }
                publicRewards.AddRange(value);
            }
        }

        List<RewardDefinition.RewardStruct> hiddenRewards;

        /// <summary>
        /// Rewards produced by myself
        /// </summary>

        public IEnumerable<RewardDefinition.RewardStruct> HiddenRewards
        {
            get
            {
                if (hiddenRewards == null)
                {
                    hiddenRewards = new List<RewardDefinition.RewardStruct>();
                }
                return hiddenRewards.AsReadOnly();
            }
            // Same clear-and-refill reuse as PublicRewards, so earlier read-only views of
            // HiddenRewards also show the new contents.
            private set
            {
                if (hiddenRewards == null)
                {
                    hiddenRewards = new List<RewardDefinition.RewardStruct>();
                }
                else
                {
                    hiddenRewards.Clear();
                }
                hiddenRewards.AddRange(value);
            }
        }

        #endregion

        /// <summary>
        /// Pairs the definition gained with its amount, and passes both to OnOfferExecutedEvent
        /// handlers.
        /// </summary>
        public class Reward 
        {
            public RootDefinition GainedDefinition;

            public Int64 GainedAmount;
        }

        public TradingPostBridge
        (
            DemandItem demand,
            OfferItem bestOffer,
            OfferItem chosenOffer
        )
        {
            Demand = demand;
            BestOffer = bestOffer;
            ChosenOffer = chosenOffer;
            Selected = null;
        }

        /// <summary>
        /// The state is only forwarded to handlers and is never stored on the bridge.
        /// </summary>
        public void RaiseOnViewStateChangedEvent(DemandViewState state)
        {
            if (OnViewStateChangedEvent != null)
            {
                OnViewStateChangedEvent(Demand, state);
            }
        }

        public void SetPublicRewards(IEnumerable<RewardDefinition.RewardStruct> rewards)
        {
            // The rewards are copied before the event fires, so a handler that reads PublicRewards
            // sees the new list.
            PublicRewards = rewards;
            if (OnPublicRewardsChangedEvent != null)
            {
                OnPublicRewardsChangedEvent(Demand);
            }
        }

        public void SetHiddenRewards(IEnumerable<RewardDefinition.RewardStruct> rewards)
        {
            HiddenRewards = rewards;
            if (OnHiddenRewardsChangedEvent != null)
            {
                OnHiddenRewardsChangedEvent(Demand);
            }
        }

        /// <summary>
        /// Passing null clears the selection and still raises the event, with null as its argument.
        /// </summary>
        public void SetSelected(DemandOfferItem item)
        {
            Selected = item;
            if (OnSelectedOfferChangedEvent != null)
            {
                OnSelectedOfferChangedEvent(item);
            }
        }

        public void SetOfferExecuted(DemandOfferItem offer, IEnumerable<Reward> gained)
        {
            if (OnOfferExecutedEvent != null)
            {
                OnOfferExecutedEvent(offer, gained);
            }
        }

        /// <summary>
        /// Only signals listeners; the demand, offers, selection and rewards all keep their values.
        /// </summary>
        public void Reset()
        {
            if (OnResetEvent != null)
            {
                OnResetEvent();
            }
        }
    }
}
