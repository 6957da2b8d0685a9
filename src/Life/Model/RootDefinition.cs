/*
 * Base type for every definition subtype listed in its ProtoInclude attributes, whose tags
 * identify stored data and so must stay unique and unchanged. It stores requirement, loan and
 * repository ids plus asset and localization strings. On first read it turns each id array into a
 * read-only list through base.Manager's groups, building each list once under SyncRoot. It answers
 * whether an item may be generated (ExceedsLimit, and A with requirement families) and which
 * offers include it, caching the owning offers and a per-family filter of them.
 * A(DefinitionManager) adds the definition to Manager.Roots, and subclasses such as
 * RewardDefinition override that step.
 */
namespace Life.Model {

	using Common.Collection;
	using Common.Serialization;

	using Common.Linq;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;

	/// <summary>
	/// 	Describes an item definition.
	/// </summary>
	[global::ProtoBuf.ProtoContract]
	[global::ProtoBuf.ProtoInclude(10050, typeof(ArtifactDefinition))]
	[global::ProtoBuf.ProtoInclude(10051, typeof(CharacterDefinition))]
	[global::ProtoBuf.ProtoInclude(10054, typeof(CampaignDefinition))]
	[global::ProtoBuf.ProtoInclude(10056, typeof(ProbabilityDefinition))]
	[global::ProtoBuf.ProtoInclude(10059, typeof(DemandOfferDefinition))]
	[global::ProtoBuf.ProtoInclude(10058, typeof(DemandDefinition))]
	[global::ProtoBuf.ProtoInclude(10060, typeof(WidgetDefinition))]
	[global::ProtoBuf.ProtoInclude(10014, typeof(OfferDefinition))]
	[global::ProtoBuf.ProtoInclude(10020, typeof(UserDefinition))]
	[global::ProtoBuf.ProtoInclude(10008, typeof(RewardDefinition))]
	[global::ProtoBuf.ProtoInclude(10006, typeof(RepositoryDefinition))]
	[global::ProtoBuf.ProtoInclude(10011, typeof(BoosterDefinition))]
	[global::ProtoBuf.ProtoInclude(10009, typeof(ChargeDefinition))]
	[global::ProtoBuf.ProtoInclude(10015, typeof(TileObjectDefinition))]
	[global::ProtoBuf.ProtoInclude(10023, typeof(TestDefinition))]
	[global::ProtoBuf.ProtoInclude(10021, typeof(PlayfieldZoneDefinition))]
	[global::ProtoBuf.ProtoInclude(10039, typeof(QuestDefinition))]
	[global::ProtoBuf.ProtoInclude(10007, typeof(CategoryDefinition))]
	[global::ProtoBuf.ProtoInclude(10013, typeof(InherenceDefinition))]
	[global::ProtoBuf.ProtoInclude(10010, typeof(RequirementDefinition))]
	[global::ProtoBuf.ProtoInclude(10003, typeof(ResourceDefinition))]
	public class RootDefinition : Life.Model.Data.EntityDefinitionBase {

		// Defaults to an empty string matching DefaultValue(""), so Asset and its many aliases
		// read empty rather than null unless null is assigned.
		[global::ProtoBuf.ProtoMember(2)]
		[DefaultValue("")]
		[Common.Serialization.Property(PropertyName = "P2")]
		public string Asset {
			get { return internalAsset; }
			internal set { internalAsset = value; }
		}

		private string internalAsset = string.Empty;

		[global::ProtoBuf.ProtoMember(15)]
		[Common.Serialization.Property(PropertyName = "P15")]
		internal uint[] RequirementIds {
			private get { return requirementIds; }
			set { requirementIds = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint[] requirementIds;

		// On first read, resolves each id in requirementIds through Manager.Requirements.A inside
		// a double-checked lock on SyncRoot. Ids whose lookup returns null are dropped, so ids {4,
		// 9} with nothing found for 9 give a one-element list, and a null array gives an empty
		// list. The read-only result is kept for the object's life, so RequirementIds assigned
		// later are not seen.
		public ICollection<RequirementDefinition> RequirementsList {
			get {
				if (null == internalRequirementsList) {
					object syncRoot = SyncRoot;
					lock (syncRoot) {
						if (null == internalRequirementsList) {
							int initialCapacity = null == requirementIds ? 0 : requirementIds.Length;
							var myList = new List<RequirementDefinition>(initialCapacity);
							for (int index = 0; index < initialCapacity; index++) {
								RequirementDefinition requirement = base.Manager.Requirements.A(requirementIds[index]);
								if (null != requirement) {
									myList.Add(requirement);
								}
							}
							internalRequirementsList = new ReadOnlyList<RequirementDefinition>(myList);
						}
					}
				}
				return internalRequirementsList;
			}
		}

		private ICollection<RequirementDefinition> internalRequirementsList;

		[global::ProtoBuf.ProtoMember(51)]
		[DefaultValue(0)]
		[Common.Serialization.Property(PropertyName = "P51")]
		public int Limit {
			get { return internalLimit; }
			internal set { internalLimit = value; }
		}

		private int internalLimit;

		internal int ap { get { return Limit; } }

		// Same build-once pattern as RequirementsList, resolving loanIds through Manager.Rewards.A
		// and dropping null results.
		public ICollection<RewardDefinition> LoansList {
			get {
				if (null == internalLoansList) {
					object syncRoot = SyncRoot;
					lock (syncRoot) {
						if (null == internalLoansList) {
							int initialCapacity = null == loanIds ? 0 : loanIds.Length;
							var myList = new List<RewardDefinition>(initialCapacity);
							for (int index = 0; index < initialCapacity; index++) {
								var loanDefinition = base.Manager.Rewards.A(loanIds[index]);
								if (null != loanDefinition) {
									myList.Add(loanDefinition);
								}
							}
							internalLoansList = new ReadOnlyList<RewardDefinition>(myList);
						}
					}
				}
				return internalLoansList;
			}
		}

		private ICollection<RewardDefinition> internalLoansList;

		[global::ProtoBuf.ProtoMember(93)]
		[Common.Serialization.Property(PropertyName = "P93")]
		internal uint[] LoanIds {
			private get { return loanIds; }
			set { loanIds = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint[] loanIds;

		[ProtoBuf.ProtoMember(148)]
		[DefaultValue("")]
		[Common.Serialization.Property(PropertyName = "P148")]
		public string LocalizationTag {
			get { return internalLocalizationTag; }
			internal set { internalLocalizationTag = value; }
		}

		private string internalLocalizationTag = string.Empty;

		// Same build-once pattern, resolving repositoryDefinitionIds through
		// Manager.Repositories.A and dropping null results.
		public ICollection<RepositoryDefinition> RepositorysList {
			get {
				if (null == internalRepositoryDefinitionsList) {
					object syncRoot = SyncRoot;
					lock (syncRoot) {
						if (null == internalRepositoryDefinitionsList) {
							int initialCapacity = null == repositoryDefinitionIds ? 0 : repositoryDefinitionIds.Length;
							var myList = new List<RepositoryDefinition>(initialCapacity);
							for (int index = 0; index < initialCapacity; index++) {
								RepositoryDefinition repository = base.Manager.Repositories.A(repositoryDefinitionIds[index]);
								if (null != repository) {
									myList.Add(repository);
								}
							}
							internalRepositoryDefinitionsList = new ReadOnlyList<RepositoryDefinition>(myList);
						}
					}
				}
				return internalRepositoryDefinitionsList;
			}
		}

		private ICollection<RepositoryDefinition> internalRepositoryDefinitionsList;

		[global::ProtoBuf.ProtoMember(186)]
		[Common.Serialization.Property(PropertyName = "P186")]
		internal uint[] RepositoryDefinitionIds {
			private get { return repositoryDefinitionIds; }
			set { repositoryDefinitionIds = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint[] repositoryDefinitionIds;

		/// <summary>
		/// Gets and sets the package definition ids.
		/// </summary>
		[ProtoBuf.ProtoMember(204)]
		[Common.Serialization.Property(PropertyName = "P204")]
		internal EnhancedHashSet<uint> Packages {
			get { return internalPackages; }
			set { internalPackages = value; }
		}

		// Starts as an empty set, so Packages is non-null until another value is assigned.
		private EnhancedHashSet<uint> internalPackages = new EnhancedHashSet<uint>();

		internal RootDefinition() { }

		#region Initialization

		#region External

		/// <summary>
		/// 	Checks if generating the given amount of the definition would exceed its limit.
		/// </summary>
		/// <remarks>
		/// 	A limit of zero or less means that there is no limit.
		/// </remarks>
		/// <param name="itemManager">The item manager performing the test.</param>
		/// <param name="amount">Amount to be generated.</param>
		/// <returns>true, means the limit would be exceeded.</returns>
		public virtual bool ExceedsLimit(ItemManager itemManager, int amount) {
			#region Contracts
			if (null == itemManager) {
				throw new ArgumentNullException(za.bhw.RP());
			}
			// Only zero is rejected; a negative amount passes and lowers the sum compared below.
			if (amount == 0) {
				throw new ArgumentException(za.bhw.Rp());
			}
			#endregion

			if (0 >= Limit) {
				return false;
			}

			var definitionCount = itemManager.b().A(this, false).Count;
			// The Count of the collection from itemManager.b().A(this, false), plus amount, must
			// not exceed Limit. With Limit 5 and a count of 4, amount 1 gives 5 and returns false,
			// while amount 2 gives 6 and returns true.
			return Limit < definitionCount + amount;
		}

		/// <summary>
		/// 	Determines if it is possible to generate an item from this definition.
		/// </summary>
		/// <remarks>
		/// 	This validates all requirements associated with this definition.
		/// </remarks>
		/// <param name="itemManager">The item manager performing the test.</param>
		/// <param name="requirementFamilies">Is ignored if empty, can be both RequirementProgression and RequirementState.</param>
		/// <returns>true, means capable.</returns>
		public bool A(ItemManager itemManager, params Family[] requirementFamilies) {
			#region Contracts
			
			if (null == itemManager) {
				throw new ArgumentNullException(za.bhw.RP());
			}

			#endregion
			
			// An empty requirementFamilies, which is what params gives with no arguments, checks
			// every requirement; otherwise only requirements whose Family is listed are checked.
			// The loop stops at the first requirement whose A(itemManager, null) returns false.
			// With no requirements the result is true, and an explicitly passed null array is only
			// touched when requirements exist.
			if (0 < RequirementsList.Count) {
				foreach (var requirement in RequirementsList) {
					if (requirementFamilies.Length == 0 || Enumerable.Contains<Family>(requirementFamilies, ((Life.Model.Data.EntityDefinitionBase)requirement).Family)) {
						if (!requirement.A(itemManager, (Func<RequirementDefinition, long>)null)) {
							return false;
						}
					}

				}
			}
			return true;
		}

		/// <summary>
		/// 	Gets a read-only list of the <see cref="OfferDefinition"/> which includes this definition.
		/// </summary>
		/// <param name="family">Family</param>
		/// <returns>A read-only list of <see cref="OfferDefinition"/>.</returns>
		public IList<OfferDefinition> A(Family family) {
			IList<OfferDefinition> cachedResult;
			var id = new FamilyId(family);

			// Locking the cache dictionary keeps concurrent callers from adding the same FamilyId
			// twice, which Dictionary.Add would reject. Each family's list is filtered from
			// OwningOfferDefinitions once, and the same read-only instance is returned on every
			// later call.
			lock (cacheOfferListByFamily) {
				if (!cacheOfferListByFamily.TryGetValue(id, out cachedResult)) {
					var cacheOwners = OwningOfferDefinitions;
					cachedResult = Enumerable.ToList<OfferDefinition>(Enumerable.Where<OfferDefinition>(cacheOwners, o => ((Life.Model.Data.EntityDefinitionBase)o).Family == family)).AsReadOnly();
					cacheOfferListByFamily.Add(id, cachedResult);
				}
			}

			return cachedResult;
		}

		public IList<OfferDefinition> GetOfferListByFamily(Family family) { return A(family); }

		public IList<OfferDefinition> GetOffers(Family family) { return A(family); }

		public ICollection<RequirementDefinition> Requirements { get { return RequirementsList; } }

		public ICollection<RequirementDefinition> C() { return RequirementsList; }

		public string IdentificationName { get { return Name; } }

		// HasSatisfiedRequirements and Fulfilled call A with no families, so every requirement
		// counts; Check forwards the caller's families.
		public bool HasSatisfiedRequirements(ItemManager itemManager) { return A(itemManager); }

		public bool Fulfilled(ItemManager itemManager) { return A(itemManager); }

		public bool Check(ItemManager itemManager, params Family[] requirementFamilies) { return A(itemManager, requirementFamilies); }

		// Title, like IdentificationName, returns Name. The string members that follow each return
		// Asset or LocalizationTag unchanged, including Description and LongDescription.
		public string Title { get { return Name; } }

		public string IconAsset { get { return Asset; } }

		public string Image { get { return Asset; } }

		public string Icon { get { return Asset; } }

		public string IconName { get { return Asset; } }

		public string Description { get { return Asset; } }

		public string BigIconKey { get { return Asset; } }

		public string Assetname { get { return Asset; } }

		public string MenuSprite { get { return Asset; } }

		public string LongDescription { get { return LocalizationTag; } }

		public string Key { get { return LocalizationTag; } }

		public string stringId { get { return LocalizationTag; } }

		internal string ao { get { return Asset; } }

		internal string aq { get { return LocalizationTag; } }

		public string i18n { get { return LocalizationTag; } }

		/// <summary>
		/// 	Gets all offer definitions where this definition is added.
		/// </summary>
		/// <returns>A read-only list of <see cref="OfferDefinition"/>.</returns>
		public IList<OfferDefinition> OwningOfferDefinitions {
			get {
				if (null == cacheOwningOfferDefinitons) {
					// Filled on first read from the entries of Manager.Offers that pass
					// IsIncludedIn, and never rebuilt. Offers added or changed afterward are not
					// reflected here or in the per-family lists built from it.
					cacheOwningOfferDefinitons = Enumerable.ToList<OfferDefinition>(Enumerable.Where<OfferDefinition>(((Life.Model.Data.DefinitionGroupCollection<OfferDefinition>)base.Manager.Offers).Entries, IsIncludedIn)).AsReadOnly();
				}
				return cacheOwningOfferDefinitons;
			}
		}

		#endregion

		#region Internal

		/// <summary>
		/// 	Gets the Associated <see cref="System.Type"/>.
		/// </summary>
		/// <returns>the type of item associated with this definition.</returns>
		public override System.Type A() {
			// Each definition type names its item type this way; RewardDefinition returns
			// RewardItem.
			return typeof(RootItem);
		}

		#endregion

		#endregion

		public RootDefinitionGroup ParentGroup {
			get { return null == base.Manager ? null : base.Manager.Roots; }
		}

		// A null manager is ignored. Otherwise base.a runs first, then the definition goes to
		// Manager.Roots.A through ParentGroup, which is null while base.Manager is null.
		internal override void A(DefinitionManager definitionManager) {
			if (null != definitionManager) {
				base.a(definitionManager);
				ParentGroup.A(this);
			}
		}

		/// <summary>
		/// 	Determines and filters the OwningOfferDefinitions for each family.
		/// </summary>
		/// <remarks>
		/// 	Cached for each new call.
		/// </remarks>
		readonly IDictionary<FamilyId, IList<OfferDefinition>> cacheOfferListByFamily = new Dictionary<FamilyId, IList<OfferDefinition>>();

		// Null until OwningOfferDefinitions first runs.
		IList<OfferDefinition> cacheOwningOfferDefinitons;

		private bool IsIncludedIn(OfferDefinition definition) {
			// True when the collection returned by the offer's c() contains this definition;
			// OwningOfferDefinitions uses this as its filter.
			return definition.c().Contains(this);
		}
	}
}
