using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using Common.Collection;
using Ionic.Zlib;
using ProtoBuf;
using ProtoBuf.Meta;
using Common.Helper;
using Common.Linq;
using Common.MetaData;
using Common.Runtime.CompilerServices;
using Common.Serialization;
using Life.Model.Data;

namespace Life.Model{
    /// <summary>
    /// Represents a definition that defines an observation for items with regard to their stock and calculates or indicates if the requirement is met.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10040, typeof(TaskDefinition))]
    public class RequirementDefinition : RootDefinition{
        /// <summary>
        /// For internal use only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Nullable<bool> automaticallyConvertPackagesInCyclesIfRequired;

        /// <summary>
        /// Defines the minimum integer age of the items.
        /// </summary>
        private long internalObserveMinimumAmount = Int64.MinValue;

        /// <summary>
        /// For internal use only.
        /// </summary>
        private uint internalObservePropertyId;

        /// <summary>
        /// The collection of ObserveDefinitions with the set definition for the observation.
        /// </summary>
        private ICollection<RootDefinition> internalObserveDefinitionsList;

        /// <summary>
        /// For internal use only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalObserveDefinitionsIds;

        /// <summary>
        /// The list of Ids identifying all the groups that represent the possible observation, if the value is zero at least there's one item with the specified id or VariantProbability with specified value (e.g. articles convert rate 50%).
        /// </summary>
        private List<uint> internalObserveGroupIds = new List<uint>();

        /// <summary>
        /// The maximum integer age of the items.
        /// </summary>
        private long internalObserveMaximumAmount = Int64.MaxValue;

        /// <summary>
        /// The collection of sub requirements.
        /// </summary>
        private ICollection<RequirementDefinition> internalSubRequirementsList;

        /// <summary>
        /// For internal use only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalSubRequirementsIds;

        /// <summary>
        /// Defines all sub requirements asynchronous.
        /// </summary>
        private Nullable<bool> internalSubRequirementsParallel = false;

        /// <summary>
        /// Defines all sub requirements as OR condition.
        /// </summary>
        private Nullable<bool> internalSubRequirementsOrCondition = false;

        /// <summary>
        /// Defines the type of observation.
        /// If the type is set to undefined, the observation level is done deep inside (everything except repositories).
        /// Otherwise the first level is observed either outside every repositories and/or explicit inside all repositories.
        /// </summary>
        private Nullable<bool> internalObserveExplicit = false;

        /// <summary>
        /// The collection of Ids that identifying all allowed repositories.
        /// </summary>
        private ICollection<RepositoryDefinition> internalObserveFilterInsideRepositoriesList;

        /// <summary>
        /// For internal use only.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint[] internalObserveFilterInsideRepositoriesIds;

        /// <summary>
        /// The collection of Ids identifying all the families the are possible for an observation.
        /// </summary>
        private EnhancedHashSet<uint> internalObserveFilterFamilyIds = new EnhancedHashSet<uint>();

        internal RequirementDefinition(){}

        /// <summary>
        /// Returns the integer value of the observation and calculates with the amount values of the summed observation.
        /// This method is computational intensive.
        /// </summary>
        /// <param name="itemManager"></param>
        /// <param name="calculatorResult"></param>
        /// <returns></returns>
        public long Amount(ItemManager itemManager, long calculatorResult = Int64.MinValue){
            // Task offers never count towards any observation, so every requirement of that family
            // reports zero regardless of the items held.
            if(Family == Family.TaskOffer)
                return 0;

            var observableDefinitions = ObserveDefinitions;
            var observeGroupIds = ObserveGroupIds;
            // With neither definitions nor groups to observe there is nothing to count, and
            // Int64.MinValue is returned as a marker for that case instead of zero.
            if(0 == observeGroupIds.Count && 0 == observableDefinitions.Count){
                return Int64.MinValue;
            }else{
                var result = (long) 0;

                // on 'ObserveGroupIds' we've to check the family
                Func<RootItem, bool> lambda = null;
                // The filter is chosen once before counting: repositories only, families only, or
                // both combined with AND. When both filter sets are empty, lambda stays null and
                // every item is counted.
                if(0 < ObserveFilterInsideRepositories.Count && 0 == ObserveFilterFamilyIds.Count){
                    lambda = lambdaVerifyRepositiories;
                }else if(0 == ObserveFilterInsideRepositories.Count && 0 < ObserveFilterFamilyIds.Count){
                    lambda = lambdaVerifyFamilies;
                }else if(0 < ObserveFilterInsideRepositories.Count && 0 < ObserveFilterFamilyIds.Count){
                    lambda = lambdaVerifyRepositoriesAndFamilies;
                }

                // A non-zero property id sends all matched items as one union to
                // RequirementManager.GetAmount, which receives calculatorResult. The zero path
                // below counts or sums amounts directly and never uses calculatorResult.
                if(0 < ObservePropertyId){
                    // The union holds one source per observed definition and group; 4 is only the
                    // starting capacity.
                    var itemsOfDefinitions = new UnionEnumerable<RootItem>(4);
                    if(0 < observableDefinitions.Count){
                        foreach (var observableDefinition in observableDefinitions){
                            var observeItems = itemManager.b().A(observableDefinition);
                            itemsOfDefinitions.Add(observeItems);
                        }
                    }

                    if(0 < observeGroupIds.Count){
                        foreach (var observeGroupId in observeGroupIds){
                            var observeGroup = itemManager.GetGroup(new GroupId(observeGroupId));
                            // Group ids that resolve to no group are skipped here, as in the
                            // counting path below.
                            if (null == observeGroup) continue;
                            // Only ObserveExplicit equal to true selects explicit contents; false
                            // and null both take the deep observation.
                            var observeItems = observeGroup.A(ObserveExplicit == true);
                            itemsOfDefinitions.Add(observeItems);
                        }
                    }
                    result = RequirementManager.GetAmount(this, null == lambda ? itemsOfDefinitions : itemsOfDefinitions.Where(lambda), calculatorResult);
                }else{
                    if(0 < observableDefinitions.Count){
                        foreach (var observableDefinition in observableDefinitions) {
                            // Definition amounts are summed, so a definition listed twice would be
                            // counted twice. ObserveDefinitions is a set, which prevents
                            // duplicates.
                            result += itemManager.A(observableDefinition, true, lambda);
                        }
                    }

                    if(0 < observeGroupIds.Count){
                        foreach(var observeGroupId in observeGroupIds){
                            if (null == itemManager.GetGroup(new GroupId(observeGroupId))) continue;
                            // Without a filter the group's BaseAmount is used directly. With a
                            // filter the matching items are counted one by one, so the result is
                            // an item count, not a summed amount.
                            if(null == lambda){
                                result += itemManager.GetGroup(new GroupId(observeGroupId)).Count;
                            }else{
                                result += itemManager.GetGroup(new GroupId(observeGroupId)).A(ObserveExplicit == true).Where(lambda).Count();
                            }
                        }
                    }

                    // This branch cannot be reached, because the same empty condition already
                    // returned Int64.MinValue above.
                    if(0 == observeGroupIds.Count && 0 == observableDefinitions.Count){
                        if (null == lambda) {
                            result += itemManager.b().Count;
                        } else {
                            result += itemManager.b().Where(lambda).Count();
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// The family enum is cast to uint so it can be compared with the stored family ids.
        /// </summary>
        private bool lambdaVerifyFamilies(RootItem item){
            return ObserveFilterFamilyIds.Contains((uint) item.Definition.Family);
        }

        /// <summary>
        /// An item passes when at least one repository whose definition is allowed also observes
        /// that item.
        /// </summary>
        private bool lambdaVerifyRepositiories(RootItem item){
            var repositories = item.Manager.D();
            foreach (var repository in repositories){
                if (ObserveFilterInsideRepositories.Contains(repository.CastedDefinition) && repository.Contains(item)){
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The repository check runs first, and the family check runs only for items that pass it.
        /// </summary>
        private bool lambdaVerifyRepositoriesAndFamilies(RootItem item){
            return lambdaVerifyRepositiories(item) && lambdaVerifyFamilies(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Nullable<bool> OptimalFit {
            get { return automaticallyConvertPackagesInCyclesIfRequired; }
            set { automaticallyConvertPackagesInCyclesIfRequired = value; }
        }

        public new bool Fulfilled(ItemManager itemManager) { return A(itemManager); }

        /// <summary>
        /// The observed amount among the player's items that these definitions describe.
        /// </summary>
        public long CurrentCount { get { return Amount(Manager.ItemManager); } }

        /// <summary>
        /// Checks if the requirement will be met, if the item count stay the same for the specified Definition and group, the sub requirements stays the same, too.
        /// </summary>
        /// <param name="itemManager"></param>
        /// <param name="calculator"></param>
        /// <returns></returns>
        public bool A(ItemManager itemManager, Func<RequirementDefinition, long> calculator = null){
            if(null == itemManager)
                throw new ArgumentNullException("itemManager");

            // A non-null OptimalFit short-circuits the whole evaluation: amount bounds and
            // sub-requirements are ignored and its value is returned as is.
            if (null != OptimalFit){
                return (bool) OptimalFit;
            }

            // The calculator is invoked once per requirement, including for each sub-requirement
            // when it recurses. A null calculator passes Int64.MinValue.
            var amount = Amount(itemManager, null == calculator ? Int64.MinValue : calculator(this));
            // Both bounds are inclusive. The defaults Int64.MinValue and Int64.MaxValue accept any
            // amount, including the MinValue returned when nothing is observed.
            var result = amount >= MinimumAmount && amount <= MaximumAmount;

            // Sub-requirements are checked only when the own bounds already hold, so a failed
            // parent is never rescued by its sub-requirements.
            if (result && 0 < SubRequirements.Count) {
                foreach (var requirementDefinition in SubRequirements) {
                    var subResult = requirementDefinition.A(itemManager, calculator);

                    // In OR mode the first satisfied sub-requirement decides true, and the
                    // remaining ones are not evaluated.
                    if (subResult && SubRequirementsOrCondition == true){
                        result = true;
                        break;
                    }

                    // In OR mode a failure is recorded but the loop continues, so the result stays
                    // false only if every sub-requirement fails.
                    if (!subResult && 
                        SubRequirementsOrCondition == true) {
                        result = false;
                        continue;
                    }

                    // In AND mode (false) the first failure decides. A null
                    // SubRequirementsOrCondition matches neither mode, so each sub-requirement is
                    // evaluated but its result is ignored.
                    if (!subResult && 
                        SubRequirementsOrCondition == false) {
                        result = false;
                        break;
                    }
                }
                
            }

            return result;
        }

        /// <summary>
        /// Returns the type, which instances this definition addresses.
        /// Returns always null, requirements can deal with any type of items.
        /// </summary>
        /// <returns></returns>
        public override Type A() {
            return null;
        }

        /// <summary>
        /// Returns the RequirementDefinitionGroup the definition is assigned.
        /// </summary>
        /// <returns></returns>
        public RequirementDefinitionGroup GetDefinitionRequirementGroup() {
            // This returns null while no manager is set.
            return null == Manager?null:Manager.Requirements;
        }

        internal override void A(DefinitionManager definitionManager) {
            // The master must be set first, because the group lookup and Manager both read it. A
            // null manager leaves the definition unregistered.
            if (null != definitionManager) {
                base.a(definitionManager);
                GetDefinitionRequirementGroup().A(this);
                Manager.Roots.Add(this);
            }
        }

        /// <summary>
        /// Contains the set of group Ids that identifying the groups that represent the possible observation, if the value is zero at least there's one item with the specified id or VariantProbability with specified value (e.g. articles convert rate 50%).
        /// </summary>
        [ProtoMember(112)][Common.Serialization.Property(PropertyName = "P112")]
        public List<uint> ObserveGroupIds { 
            get { return internalObserveGroupIds; }
            internal set { internalObserveGroupIds = value;  }
        }

        /// <summary>
        /// Defines the lower bound (minimum integer age) of the items.
        /// </summary>
        [ProtoMember(113)][Common.Serialization.Property(PropertyName = "P113")][DefaultValue(Int64.MinValue)]
        public long MinimumAmount { 
            get { return internalObserveMinimumAmount; }
            internal set { internalObserveMinimumAmount = value; }
        }

        /// <summary>
        /// Defines the reference id of the item property that has to be used for the observation. Usually 0 that indicates the integer age of the items.
        /// </summary>
        [ProtoMember(114)][Common.Serialization.Property(PropertyName = "P114")][DefaultValue(0)]
        public uint ObservePropertyId { 
            get { return internalObservePropertyId; }
            internal set { internalObservePropertyId = value; }
        }

        /// <summary>
        /// Returns the collection of ObserveDefinitions with the set definition for the observation.
        /// </summary>
        public ICollection<RootDefinition> ObserveDefinitions{
            get{
                // The ids are resolved lazily on first access with double-checked locking. Ids
                // that do not resolve are dropped, and the resolved set is cached read-only, so
                // ids set afterwards are not reflected.
                if (null == internalObserveDefinitionsList) {
                    lock (SyncRoot) {
                        if (null == internalObserveDefinitionsList) {
                            // Null ids produce an empty collection rather than null, so callers
                            // can always read Count.
                            var length = null == internalObserveDefinitionsIds ? 0 : internalObserveDefinitionsIds.Length;
                            var createdObserveDefinitions = new EnhancedHashSet<RootDefinition>(length);
                            for (var i = 0; i < length; i++) {
                                var contained = Manager.Roots.A(internalObserveDefinitionsIds[i]);
                                if (null == contained) continue;
                                createdObserveDefinitions.Add(contained);
                            }
                            internalObserveDefinitionsList = new ReadOnlyEnhancedHashSet<RootDefinition>(createdObserveDefinitions);
                        }
                    }
                }

                return internalObserveDefinitionsList;
            }
        }

        [ProtoMember(115)][Common.Serialization.Property(PropertyName = "P115")]
        internal uint[] ObserveDefinitionsIds {
            private get { return internalObserveDefinitionsIds; }
            set { internalObserveDefinitionsIds = value; }
        }

        /// <summary>
        /// Defines the upper bound (maximum integer age) of the items.
        /// </summary>
        [ProtoMember(126)][Common.Serialization.Property(PropertyName = "P126")][DefaultValue(Int64.MaxValue)]
        public long MaximumAmount { 
            get { return internalObserveMaximumAmount; }
            internal set { internalObserveMaximumAmount = value; }
        }

        internal long Bg { get { return MinimumAmount; } }

        internal uint BH { get { return ObservePropertyId; } }

        internal long BI { get { return MaximumAmount; } }

        public ICollection<RootDefinition> D() { return ObserveDefinitions; }

        public ICollection<RootDefinition> RequirementRule { get { return ObserveDefinitions; } }

        /// <summary>
        /// Returns the collection of sub requirements.
        /// </summary>
        public ICollection<RequirementDefinition> SubRequirements{
            get {
                // The sub-requirements are resolved once and keep the id order, which sets the
                // evaluation order in IsMet. Unknown ids are dropped.
                if (null == internalSubRequirementsList) {
                    lock (SyncRoot) {
                        if (null == internalSubRequirementsList) {
                            var length = null == internalSubRequirementsIds ? 0 : internalSubRequirementsIds.Length;
                            var createdRequirementDefinitions = new List<RequirementDefinition>(length);
                            for (var i = 0; i < length; i++) {
                                var contained = Manager.Requirements.GetDefinition(internalSubRequirementsIds[i]);
                                if(null == contained) continue;
                                createdRequirementDefinitions.Add(contained);
                            }
                            internalSubRequirementsList = new ReadOnlyList<RequirementDefinition>(createdRequirementDefinitions);
                        }
                    }
                }

                return internalSubRequirementsList;
            }
        }

        [ProtoMember(127)][Common.Serialization.Property(PropertyName = "P127")]
        internal uint[] SubRequirementsIds {
            private get { return internalSubRequirementsIds; }
            set { internalSubRequirementsIds = value; }
        }

        /// <summary>
        /// Defines all sub requirements asynchronous.
        /// </summary>
        [ProtoMember(128)][Common.Serialization.Property(PropertyName = "P128")][DefaultValue(false)]
        public Nullable<bool> SubRequirementsParallel{
            get { return internalSubRequirementsParallel; }
            internal set { internalSubRequirementsParallel = value; }
        }

        /// <summary>
        /// Defines all sub requirements as OR condition.
        /// </summary>
        [ProtoMember(129)][Common.Serialization.Property(PropertyName = "P129")][DefaultValue(false)]
        public Nullable<bool> SubRequirementsOrCondition { 
            get { return internalSubRequirementsOrCondition; }
            internal set { internalSubRequirementsOrCondition = value; }
        }

        /// <summary>
        /// Returns the collection of Definitions identifying all allowed repositories.
        /// </summary>
        public ICollection<RepositoryDefinition> ObserveFilterInsideRepositories {
            get {
                // This resolves like ObserveDefinitions: it is lazy, skips unknown ids, and is
                // cached read-only after first access.
                if (null == internalObserveFilterInsideRepositoriesList) {
                    lock (SyncRoot) {
                        if (null == internalObserveFilterInsideRepositoriesList) {
                            var length = null == internalObserveFilterInsideRepositoriesIds ? 0 : internalObserveFilterInsideRepositoriesIds.Length;
                            var createdObserveFilterInsideRepositories = new EnhancedHashSet<RepositoryDefinition>(length);
                            for (var i = 0; i < length; i++) {
                                var contained = Manager.Repositories.GetDefinition(internalObserveFilterInsideRepositoriesIds[i]);
                                if(null == contained) continue;
                                createdObserveFilterInsideRepositories.Add(contained);
                            }
                            internalObserveFilterInsideRepositoriesList = new ReadOnlyEnhancedHashSet<RepositoryDefinition>(createdObserveFilterInsideRepositories);
                        }
                    }
                }
                return internalObserveFilterInsideRepositoriesList;
            }
        }

        [ProtoMember(177)][Common.Serialization.Property(PropertyName = "P177")]
        internal uint[] ObserveFilterInsideRepositoriesIds { 
            private get { return internalObserveFilterInsideRepositoriesIds; }
            set { internalObserveFilterInsideRepositoriesIds = value; }
        }

        /// <summary>
        /// Defines the type of observation.
        /// If the type is set to undefined, the observation level is done deep inside (everything except repositories).
        /// Otherwise the first level is observed either outside every repositories and/or explicit inside all repositories.
        /// </summary>
        [ProtoMember(184)][Common.Serialization.Property(PropertyName = "P184")][DefaultValue(false)]
        public Nullable<bool> ObserveExplicit{
            get { return internalObserveExplicit; }
            internal set { internalObserveExplicit = value; }
        }

        /// <summary>
        /// The collection of family Ids identifying all the families the are possible for an observation.
        /// </summary>
        [ProtoMember(192)][Common.Serialization.Property(PropertyName = "P192")]
        public EnhancedHashSet<uint> ObserveFilterFamilyIds{
            get{ return internalObserveFilterFamilyIds; }
            internal set { internalObserveFilterFamilyIds = value; }
        }
    }
}
