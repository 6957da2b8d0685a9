/*
 * Describes a demand with item type DemandItem and a serialized map from reward ids to numbers; B
 * turns that map into one keyed by reward definitions on first use and caches it for later calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Serialization;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class DemandDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(DemandItem);
        }

        [Property(PropertyName = "P231")]
        [ProtoMember(231)]
        internal Dictionary<uint, double> BZ { private get; set; }

        internal DemandDefinition()
        {
        }

        public DemandDefinitionGroup a()
        {
            return (null == ((Data.EntityDefinitionBase) this).Manager) ? null : ((Data.EntityDefinitionBase) this).Manager.Demands;
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.Roots.A(this);
            }
        }

        public Dictionary<RewardDefinition, double> B()
        {
            // The unlocked first check returns the cached map without taking the lock once the map
            // exists.
            if (null == internalDemandExecuteRewardsList)
            {
                object syncRoot = SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    // Checked again under the lock because another thread may have built the map
                    // between the first check and Monitor.Enter; without this check the map would
                    // be rebuilt and replaced.
                    if (null == internalDemandExecuteRewardsList)
                    {
                        // A null map counts as empty, so B caches and returns an empty dictionary
                        // rather than null; a map {7: 0.5, 9: 2} gives two entries.
                        var count = null == BZ ? 0 : BZ.Keys.Count;
                        var rewards = new Dictionary<RewardDefinition, double>(count);
                        if (0 < count)
                        {
                            foreach (var entry in BZ)
                            {
                                // Each id is resolved through the manager's reward group; two ids
                                // that resolve to the same definition make Add throw, and the
                                // finally block still releases the lock.
                                rewards.Add(((Data.EntityDefinitionBase) this).Manager.Rewards.A(entry.Key), entry.Value);
                            }
                        }

                        internalDemandExecuteRewardsList = rewards;
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            return internalDemandExecuteRewardsList;
        }
        
        private Dictionary<RewardDefinition, double> internalDemandExecuteRewardsList;

        public ICollection<RewardDefinition> CapsuleRewards() { return B().Keys; }

        public IList<OfferDefinition> OfferDefinitions() { return OwningOfferDefinitions; }
    }
}
