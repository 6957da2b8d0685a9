/*
 * Writes a CSV-style report of the harvest buildings offered in the shop that also have a repair
 * offer. For each one it reads the repair and boost-repair fees through the fee helper. It then
 * walks the chain of construct offers to average those fees over the building and its upgrades,
 * reads one requirement amount, and appends a row. The text is written to path in one call at the
 * end.
 */
using System;
using System.IO;
using System.Text;
using Common.Linq;
using Life.Model;

namespace CastleLife
{
    public static class Diagnostics
    {
        public static void Analyze(String path, Life.Unity.Model.UnityViewProxy viewProxy)
        {
            // Picks the first offer of the family whose c() contains the building, then the entry
            // of its d() whose fee definition id equals feeType, and returns its Amount; repair
            // lookups pass 12 and boost-repair lookups pass 13.
            Func<Family, HarvestBuildingDefinition, uint, Int64> fee = (family, building, feeType) => viewProxy.Definitions.Offers.GetByFamily(family)
                .First(definition => definition.c().Any(target => target == building)).d().First(cost => cost.FeeDefinition.Id == feeType)
                .Amount;
            try
            {
                StringBuilder log = new StringBuilder();
                log.AppendLine(@"enum,name,construct,repair,production,build_repair,build_upgrade");
                log.AppendLine(@"csv,name,construct,repair,production,build_repair,build_upgrade");
                foreach (OfferDefinition offer in viewProxy.Definitions.Offers.GetByFamily(Family.OfferShop).Where(
                    definition => null != definition.B() as HarvestBuildingDefinition
                ))
                {
                    HarvestBuildingDefinition harvestBuilding = offer.B() as HarvestBuildingDefinition;
                    // Buildings that no repair offer targets produce no row.
                    if (viewProxy.Definitions.Offers.GetByFamily(Family.OfferRepair).Any(definition => definition.c().Any(target => target == harvestBuilding)))
                    {
                        Int64 repairFee = fee(Family.OfferRepair, harvestBuilding, 12);
                        Int64 repairFeeBoost = fee(Family.OfferBoostRepair, harvestBuilding, 13);
                        Int32 repairUpgradeCount = 0;
                        Int64 repairFeeUpgrade = repairFee;
                        Int64 repairFeeBoostUpgrade = repairFeeBoost;
                        HarvestBuildingDefinition upgradeBuilding = harvestBuilding;
                        // Each pass finds the construct offer whose c() contains the current
                        // building, adds the fees of its B() and moves on to it; the walk ends
                        // once no such offer is found.
                        while (null != upgradeBuilding)
                        {
                            OfferDefinition upgradeOffer = viewProxy.Definitions.Offers.GetByFamily(Family.OfferConstruct).FirstOrDefault(definition => definition.c().Any(target => target == upgradeBuilding));
                            upgradeBuilding = null;
                            if (null != upgradeOffer)
                            {
                                upgradeBuilding = upgradeOffer.B() as HarvestBuildingDefinition;
                                repairFeeUpgrade += fee(Family.OfferRepair, upgradeBuilding, 12);
                                repairFeeBoostUpgrade += fee(Family.OfferBoostRepair, upgradeBuilding, 13); 
                                ++repairUpgradeCount;
                            }
                        }
                        // Divides by the number of buildings in the chain, base included: base fee
                        // 100 plus one upgrade fee 60 gives 160 / (1 + 1) = 80, and the cast drops
                        // any fraction.
                        repairFeeUpgrade = (Int64)((float)repairFeeUpgrade / (1 + repairUpgradeCount));
                        repairFeeBoostUpgrade = (Int64)((float)repairFeeBoostUpgrade / (1 + repairUpgradeCount));
                        // Stays 0 unless a requirement observes a definition with id 100, in which
                        // case the first such requirement's MinimumAmount is used.
                        Int64 time = 0;
                        if (harvestBuilding.Requirements.Any(requirement => requirement.ObserveDefinitions.Any(target => target.Id == 100u)))
                        {
                            time = harvestBuilding.Requirements.First(requirement => requirement.ObserveDefinitions.Any(target => target.Id == 100u)).MinimumAmount;
                        }
                        log.AppendLine(String.Format(@"building,{0},{1},{2},{3},{4},{5},{6}",
                            viewProxy.Definitions.Resources.Get(harvestBuilding.B().First().GainDefinition.Id), 
                            harvestBuilding.Name, repairFee, repairFeeBoost,
                            time, repairFeeUpgrade, repairFeeBoostUpgrade)
                        );
                    }
                }
                log.AppendLine(@"end");
                // Runs only after every row is built, so an exception anywhere above is just
                // logged and no file is written.
                File.WriteAllText(path, log.ToString());
            }
            catch (Exception error)
            {
                Log.Error(error);
            }
        }
    }
}
