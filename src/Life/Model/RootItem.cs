/*
 * Base item type paired with RootDefinition, with protobuf-net subtypes whose tags mirror those of
 * the matching definition types. It reaches its definition by casting base.definition. It stores
 * archived and expired values that are reported to the manager when set through their public
 * wrappers. A(ItemManager) joins the item to its ItemManager only when its definition id resolves.
 * Further members find reward items pointing at this item and test the definition's requirements
 * by family.
 */
namespace Life.Model {
	using Common.Linq;
	using Common.Serialization;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	[global::ProtoBuf.ProtoContract]
	[global::ProtoBuf.ProtoInclude(10051, typeof(CharacterItem))]
	[global::ProtoBuf.ProtoInclude(10050, typeof(ArtifactItem))]
	[global::ProtoBuf.ProtoInclude(10056, typeof(ProbabilityItem))]
	[global::ProtoBuf.ProtoInclude(10054, typeof(CampaignItem))]
	[global::ProtoBuf.ProtoInclude(10058, typeof(DemandItem))]
	[global::ProtoBuf.ProtoInclude(10059, typeof(DemandOfferItem))]
	[global::ProtoBuf.ProtoInclude(10060, typeof(WidgetItem))]
	[global::ProtoBuf.ProtoInclude(10023, typeof(TestItem))]
	[global::ProtoBuf.ProtoInclude(10020, typeof(UserItem))]
	[global::ProtoBuf.ProtoInclude(10008, typeof(RewardItem))]
	[global::ProtoBuf.ProtoInclude(10006, typeof(RepositoryItem))]
	[global::ProtoBuf.ProtoInclude(10011, typeof(BoosterItem))]
	[global::ProtoBuf.ProtoInclude(10009, typeof(ChargeItem))]
	[global::ProtoBuf.ProtoInclude(10015, typeof(TileObjectItem))]
	[global::ProtoBuf.ProtoInclude(10014, typeof(OfferItem))]
	[global::ProtoBuf.ProtoInclude(10031, typeof(TransactionHistoryItem))]
	[global::ProtoBuf.ProtoInclude(10021, typeof(PlayfieldZoneItem))]
	[global::ProtoBuf.ProtoInclude(10039, typeof(QuestItem))]
	[global::ProtoBuf.ProtoInclude(10003, typeof(ResourceItem))]
	public class RootItem : Life.Model.Data.EntityItemBase {

		/// <summary>
		/// Gets and returns the Self Casted version
		/// </summary>
		public RootDefinition Definition {
			get {
				// The cast goes through object and its result is cached. A null base.definition is
				// not cached and is cast again on the next read, and a definition of another type
				// throws InvalidCastException.
				if (null == castedDefinition) {
					castedDefinition = (RootDefinition)(object)base.definition;
				}
				return castedDefinition;
			}
		}

		private RootDefinition castedDefinition;

		public RootDefinition C() { return Definition; }

		public RootDefinition GetDefinition() { return Definition; }

		public RootItemGroup ParentGroup {
			get { return null == base.Manager ? null : base.Manager.b(); }
		}

		[global::ProtoBuf.ProtoMember(137)]
		[DefaultValue(0)]
		[Common.Serialization.Property(PropertyName = "P137")]
		internal long Archived {
			get { return internalArchived; }
			set { internalArchived = value; }
		}

		private long internalArchived;

		public long ArchivedTime {
			get { return Archived; }
			// Unlike the internal Archived setter, which protobuf-net uses through its
			// ProtoMember, this setter also passes ItemManager.Event.UpdatedValue,
			// Property.RootArchived and the new value to Manager.A when a Manager is present.
			set {
				Archived = value;
				if (null != base.Manager) {
					base.Manager.A(ItemManager.Event.UpdatedValue, A(), this, Property.RootArchived, value);
				}
			}
		}

		[ProtoBuf.ProtoMember(200)]
		[DefaultValue(0)]
		[Common.Serialization.Property(PropertyName = "P200")]
		internal long Expired {
			get { return internalExpired; }
			set { internalExpired = value; }
		}

		private long internalExpired;

		public long ExpiredTime {
			get { return Expired; }
			// Same as ArchivedTime, with Property.RootExpired.
			set {
				Expired = value;
				if (null != base.Manager) {
					base.Manager.A(ItemManager.Event.UpdatedValue, A(), this, Property.RootExpired, value);
				}
			}
		}

		#region Initialization

		#region External

		/// <summary>
		/// A single shared array returned by A() on every call, so callers must not change its
		/// contents.
		/// </summary>
		private static System.Type[] types = new System.Type[] {
			typeof(RootItem)
		};

		public override string ToString() {
			return string.Format(za.bhw.Wy(), base.an, base.aO);
		}

		#endregion

		#region Internal

		internal override System.Type[] A() {
			return types;
		}

		internal override ItemManager.PersistenceType a() {
			return ItemManager.PersistenceType.Root;
		}

		internal RootItem() { }

		internal override void A(ItemManager itemManager) {
			if (null != itemManager) {
				RootDefinition definition = null;
				// An id of 0 skips the lookup, so the item is attached without the definition
				// step. A nonzero id that Roots.A does not resolve leaves the item unattached,
				// because the return comes before base.a.
				if (0u < base.aO) {
					definition = itemManager.Definitions.Roots.A(base.aO);
					if (null == definition) {
						// Abort: this item lacks a definition.
						return;
					}
				}
				base.a(itemManager);
				if (0u < base.aO && null != itemManager) {
					// Add to definition's collection of itemsList
					A(definition);
				}

				// ParentGroup is null while base.Manager is null, so this call depends on
				// base.Manager being present once base.a has run.
				ParentGroup.a(this);
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Gets and returns the Reward associated with this item.
		/// </summary>
		public IEnumerable<RewardItem> GetRewards() {
			// Deferred: the filter runs again on each enumeration over Manager.d(), matching
			// RewardSourceItemId against this item's an.
			return Enumerable.Where<RewardItem>(base.Manager.d(), IsRewardOf);
		}

		private bool IsRewardOf(RewardItem reward) {
			return base.an == reward.RewardSourceItemId;
		}

		/// <summary>
		/// 	Checks if all state and progression requirements of the definition are satisfied.
		/// </summary>
		/// <param name="itemManager">Itemmanager performing the check.</param>
		/// <returns>True, means all requirements is satisfied to use this item.</returns>
		public bool AreRequirementsMet(ItemManager itemManager) {
			// Requirements of other families are ignored, and an empty list gives true. The result
			// equals Definition.A(itemManager, Family.RequirementState,
			// Family.RequirementProgression).
			return !Enumerable.Any<RequirementDefinition>(Definition.RequirementsList,
				x => (((Life.Model.Data.EntityDefinitionBase)x).Family == Family.RequirementState || ((Life.Model.Data.EntityDefinitionBase)x).Family == Family.RequirementProgression)
					&& !x.A(itemManager, (Func<RequirementDefinition, long>)null));
		}

		/// <summary>
		/// 	Checks if the barrier (limit) requirements of the definition are satisfied.
		/// </summary>
		public bool HasRequirementsForLimits(ItemManager itemManager) {
			// Only RequirementBarrier requirements count; with none the result is true.
			return !Enumerable.Any<RequirementDefinition>(Definition.RequirementsList,
				x => ((Life.Model.Data.EntityDefinitionBase)x).Family == Family.RequirementBarrier && !x.A(itemManager, (Func<RequirementDefinition, long>)null));
		}

		/// <summary>
		/// Returns the check if this item is Archived
		/// </summary>		
		public bool b() {
			// Zero, the default, and negative values count as not archived.
			return 0 < ArchivedTime;
		}
	}
}
