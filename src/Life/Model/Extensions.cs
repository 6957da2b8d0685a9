/*
 * Filters reward definitions and converts root definitions into rewards. Both filters drop rewards
 * marked IsInternal, and A also requires each reward's own A check against an ItemManager, called
 * with an empty family list.
 */
namespace Life.Model
{
    using Common.Linq;
    using Life.Model.Data;
    using System.Collections.Generic;

    public static class Extensions
    {
        /// <summary>
        /// Keeps rewards whose IsInternal flag is false and that A accepts for this ItemManager with no
        /// family filter.
        /// </summary>
        public static IEnumerable<RewardDefinition> A(this IEnumerable<RewardDefinition> items, ItemManager itemManager) => 
            items.Where<RewardDefinition>(reward => (reward.IsInternal == false) && reward.A(itemManager, new Family[0]));


        /// <summary>
        /// Delegates straight to A, so both give the same result.
        /// </summary>
        public static IEnumerable<RewardDefinition> GetRewardInBuiltType(this IEnumerable<RewardDefinition> items, ItemManager itemManager) => A(items, itemManager);

        /// <summary>
        /// Makes no ItemManager check, so it can keep rewards that A would drop.
        /// </summary>
        public static IEnumerable<RewardDefinition> CollectRewardDefinitions(this IEnumerable<RewardDefinition> items) => items.Where<RewardDefinition>(reward => reward.IsInternal == false);

        /// <summary>
        /// An item that is neither a RewardDefinition nor a ChargeDefinition fails the cast with
        /// InvalidCastException when that element is reached.
        /// </summary>
        public static IEnumerable<RewardDefinition> ToRewards(IEnumerable<RootDefinition> items, DefinitionManager definitionManager) => 
            items.Select(item => item as RewardDefinition ?? ((ChargeDefinition)item).ToReward(definitionManager));

        public static IEnumerable<RewardDefinition> ToRewardDefinitions(this IEnumerable<RootDefinition> items, DefinitionManager definitionManager) => ToRewards(items, definitionManager);
    }
}
