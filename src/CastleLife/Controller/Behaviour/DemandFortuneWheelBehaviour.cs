using Common.Mvc;
using Common.Tree;
using Life.Model;

namespace CastleLife.Controller.Behaviour
{
    /// <summary>
    /// This demand behaviour runs only once per secession
    /// if note the reward of last year is removed and instead
    /// the new reward gets booked.
    /// </summary>
    public class DemandFortuneWheelBehaviour : DemandFortuneWheelBehaviourBase
    {
        /// <summary>
        /// MeterDefinition Id is used to book all 30 booking 
        /// definitions
        /// </summary>
        private const uint MeterDefinitionId = 9584;
        /// <summary>
        /// Meter booked for bought spins; removed in both the expired branch and the reward branch.
        /// </summary>
        private const uint BoughtMeterDefinitionId = 9671;
        /// <summary>
        /// The Meter Reward Definition Id is used to get reward
        /// next to the mail definition.
        /// </summary>
        private const uint MeterRewardDefinitionId = 9664;

        /// <summary>
        /// Used both for removing leftover wheel coins and, through the family below, for booking
        /// new ones.
        /// </summary>
        private const uint FortuneWheelCoinDefinitionId = 9583;

        private const Family FortuneWheelCoinFamily = Family.OfferConstruct;

        private const uint RewardDefinitionId = 9598;

        /// <summary>
        /// Sets the controller and creates internal fields.
        /// </summary>
        /// <param name="controller">The Controller this behaviour
        /// should be associated with.</param>
        public DemandFortuneWheelBehaviour(IController controller)
            : base(controller)
        {
        }
        
        /// <summary>
        /// The priority selector tries its children in order and stops at the first one that
        /// succeeds, so expiry is checked before rewarding.
        /// </summary>
        protected override Composite<DemandFortuneWheelContext> BuildTree()
        {
            // Each sequence removes bought meters and leftover coins before anything new is
            // booked, so coins from the previous period never add up with new ones; both sequences
            // end by resetting the demand.
            return new PrioritySelector<DemandFortuneWheelContext>(
                new IsExpiredDecorator(this,
                    new Sequence<DemandFortuneWheelContext>(
                        new RemoveBoughtMetersAction(controller, BoughtMeterDefinitionId),
                        new RemoveRemainingCoinsAction(controller, FortuneWheelCoinDefinitionId),
                        new RemoveAllMetersAction(controller, MeterDefinitionId),
                        new ResetDemandAction()
                    )    
                ),
                new IsRewardableDecorator(
                    new Sequence<DemandFortuneWheelContext>(
                        new RemoveBoughtMetersAction(controller, BoughtMeterDefinitionId),
                        new RemoveRemainingCoinsAction(controller, FortuneWheelCoinDefinitionId), 
                        new BookLoginMeterAction(this, 
                                                    MeterRewardDefinitionId, 
                                                     MeterDefinitionId, 
                                                     RewardDefinitionId), 
                        new BookFortuneWheelCoinAction(controller, FortuneWheelCoinFamily), 
                        new ResetDemandAction()
                    )
                ), 
                new IsPossibleRewardEmpty(
                    new RenewPossibleRewards(this, RewardDefinitionId)
                ),
                new IsExecuteEventDecorator(
                    new IsOfferExecutable(
                        new ExecuteOfferAction(controller)
                    )
                )
            );
        }
    }
}
