/*
 * Holds a reward definition made of an amount, a minimum amount, an optional linked root
 * definition and an optional weighted set of sub-rewards. The links are stored as serialized ids
 * and resolved lazily through base.Manager on first read. Many public members are plain aliases
 * forwarding to GainAmount, GainMinimumAmount, GainDefinition or SubRewardsList.
 * A(DefinitionManager) registers the definition in both the Rewards group and Roots, and A() pairs
 * it with RewardItem. The static A(ItemManager, uint) matches reward items by RewardSourceItemId,
 * the same key RootItem.GetRewards uses.
 */
namespace Life.Model {

	using Common.Collection;
	using Common.Linq;
	using Common.Serialization;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;

	/// <summary>
	/// 	Represents a rewards and loan definition.
	/// </summary>
	[global::ProtoBuf.ProtoContract]
	public sealed class RewardDefinition : RootDefinition {
		/// <summary>
		/// The field initializer is 1 to match DefaultValue(1). Under protobuf-net a value equal to
		/// the default may be left out of the stream, and an omitted field keeps the initializer,
		/// so the two must stay equal.
		/// </summary>
		[DefaultValue(1)]
		[Common.Serialization.Property(PropertyName = "P1")]
		[global::ProtoBuf.ProtoMember(1)]
		public long GainAmount {
			get { return internalGainAmount; }
			internal set { internalGainAmount = value; }
		}

		private long internalGainAmount = 1;

		[DefaultValue(1)]
		[Common.Serialization.Property(PropertyName = "P81")]
		[global::ProtoBuf.ProtoMember(81)]
		public int GainMinimumAmount {
			get { return internalGainMinimumAmount; }
			internal set { internalGainMinimumAmount = value; }
		}

		private int internalGainMinimumAmount = 1;

		/// <summary>
		/// This and the aliases below have no logic of their own, so changing GainAmount,
		/// GainMinimumAmount or GainDefinition changes every alias that reads it.
		/// </summary>
		public long Amount { get { return GainAmount; } }

		public long Quantity { get { return GainAmount; } }

		public long NumberOfRandomRewards { get { return GainAmount; } }

		public uint RewardDefinitionId { get { return Id; } }

		public Dictionary<RewardDefinition, double> RandomRewards() { return SubRewardsList; }

		public int Min { get { return GainMinimumAmount; } }

		public RootDefinition ItemDefinition { get { return GainDefinition; } }

		public RootDefinition GetDefinition() { return GainDefinition; }

		public RootDefinition b() { return GainDefinition; }

		public RootDefinition RewardRootDefinition { get { return GainDefinition; } }

		internal long BO { get { return GainAmount; } }

		/// <summary>
		/// Resolves GainDefinitionId through Manager.Roots.A and caches the result. An id of 0
		/// yields null. A null result is not cached, so the lookup runs again on the next read.
		/// Changing GainDefinitionId after a successful read does not reset the cache.
		/// </summary>
		public RootDefinition GainDefinition {
			get {
				if (0 < GainDefinitionId && null == internalGainDefinition) {
					internalGainDefinition = base.Manager.Roots.A(GainDefinitionId);
				}
				return internalGainDefinition;
			}
		}

		private RootDefinition internalGainDefinition;

		[DefaultValue(0)]
		[Common.Serialization.Property(PropertyName = "P25")]
		[global::ProtoBuf.ProtoMember(25)]
		internal uint GainDefinitionId {
			get { return gainDefinitionId; }
			set { gainDefinitionId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint gainDefinitionId;

		[DefaultValue(false)]
		[Common.Serialization.Property(PropertyName = "P168")]
		[global::ProtoBuf.ProtoMember(168)]
		public bool? IsInternal {
			get { return internalIsInternal; }
			internal set { internalIsInternal = value; }
		}

		private bool? internalIsInternal = false;

		/// <summary>
		/// Built once under SyncRoot with a double check, so concurrent first readers share one
		/// dictionary. Each SubRewards key is passed to Manager.Rewards.A and paired with its
		/// double; for example {7: 0.25, 9: 0.75} becomes two entries keyed by those results. Add
		/// throws if a result is null or repeats a key, and then nothing is cached. A SubRewards
		/// assigned after the first read is not reflected.
		/// </summary>
		public Dictionary<RewardDefinition, double> SubRewardsList {
			get {
				if (null == internalSubRewardsList) {
					object syncRoot = SyncRoot;
					lock (syncRoot) {
						if (null == internalSubRewardsList) {
							int initialCapacity = null == SubRewards ? 0 : SubRewards.Keys.Count;
							var myList = new Dictionary<RewardDefinition, double>(initialCapacity);
							if (0 < initialCapacity) {
								foreach (var entry in SubRewards) {
									myList.Add(base.Manager.Rewards.A(entry.Key), entry.Value);
								}
							}
							internalSubRewardsList = myList;
						}
					}
				}
				return internalSubRewardsList;
			}
		}

		private Dictionary<RewardDefinition, double> internalSubRewardsList;

		[Common.Serialization.Property(PropertyName = "P205")]
		[global::ProtoBuf.ProtoMember(205)]
		internal Dictionary<uint, double> SubRewards {
			private get { return subRewards; }
			set { subRewards = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<uint, double> subRewards;

		/// <summary>
		/// Same lazy pattern as GainDefinition, resolving SubRewardsChanceId through
		/// Manager.Probabilities.A. An id of 0 gives null, and null results are looked up again on
		/// the next read.
		/// </summary>
		public ProbabilityDefinition SubRewardsChance {
			get {
				if (0u < SubRewardsChanceId && null == internalSubRewardsChance) {
					internalSubRewardsChance = base.Manager.Probabilities.A(SubRewardsChanceId);
				}
				return internalSubRewardsChance;
			}
		}

		private ProbabilityDefinition internalSubRewardsChance;

		[DefaultValue(0)]
		[Common.Serialization.Property(PropertyName = "P207")]
		[global::ProtoBuf.ProtoMember(207)]
		internal uint SubRewardsChanceId {
			get { return subRewardsChanceId; }
			set { subRewardsChanceId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint subRewardsChanceId;

		internal RewardDefinition() { }

		/// <summary>
		/// 	Removes the reward item that matches the given item id, if there is one.
		/// </summary>
		/// <param name="itemManager">Item Manager.</param>
		/// <param name="itemId">Item Id.</param>
		/// <returns>true, if a matching reward item was found and removed.</returns>
		internal static bool A(ItemManager itemManager, uint itemId) {
			#region Contracts

			if (null == itemManager) {
				throw new ArgumentNullException(za.bhw.RP());
			}

			#endregion

			// Only the first matching reward item is handled: it is logged and its an value is
			// passed to d().a. Other matches are left as they are.
			var item = Enumerable.FirstOrDefault<RewardItem>(itemManager.d(), (i) => i.RewardSourceItemId == itemId);
			if (null != item) {
				Log.Severe(za.bhw.vw(), za.bhw.WY(), itemId, item);
				itemManager.d().a(((Life.Model.Data.EntityItemBase)item).an);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 	Returns the value for this reward multiplied by the supplied amount, rounded up.
		/// </summary>
		public long GetFeeRandomAmount(float amount) { return GetGainAmount(amount); }

		public long GetGainAmount(float amount) {
			// GainAmount times amount is computed in float and rounded toward positive infinity: 3
			// × 1.5 = 4.5 becomes 5, and 3 × -1.5 = -4.5 becomes -4.
			return (long)Math.Ceiling(GainAmount * amount);
		}

		#region Initialization

		#region External

		/// <summary>
		/// 	Gets the Associated <see cref="System.Type"/>.
		/// </summary>
		/// <returns>the type of item associated with this definition.</returns>
		public override System.Type A() {
			return typeof(RewardItem);
		}

		#endregion

		#region Internal

		/// <summary>
		/// A null manager is ignored. ParentGroup is null while base.Manager is null, so this step
		/// relies on a Manager being present after base.a. This calls base.a directly rather than
		/// RootDefinition.A and adds to Roots itself, so the definition ends up in both
		/// Manager.Rewards and Roots.
		/// </summary>
		internal override void A(DefinitionManager definitionManager) {
			if (null != definitionManager) {
				base.a(definitionManager);
				ParentGroup.A(this);
				// Add the definition to all definitions
				definitionManager.Roots.A(this);
			}
		}
		#endregion

		#endregion

		public new RewardDefinitionGroup ParentGroup {
			get { return null == base.Manager ? null : base.Manager.Rewards; }
		}

		/// <summary>
		/// A plain pair of a definition and an amount, with no behavior.
		/// </summary>
		public class RewardStruct {
			public RootDefinition Definition;
			public long TotalAmount;
		}

		/// <summary>
		/// 	Used to determine the type of reward an item is.
		/// </summary>
		public enum RewardType {
			/// <summary>
			/// 	Default reward.
			/// </summary>
			Default,

			/// <summary>
			/// 	The reward is a loan.
			/// </summary>
			Loan,

			/// <summary>
			/// 	The reward is an upfront.
			/// </summary>
			Upfront,
		}
	}
}
