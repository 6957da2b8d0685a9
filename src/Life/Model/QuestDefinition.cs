using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using Common.Collection;
using Common.Linq;
using Common.Serialization;
using Common.Globalization;
using Life.Model.Data;

namespace Life.Model
{
    /// <summary>
    /// Quests are story arcs. A quest will provide the player with certain goals the player will need
    /// to complete and additionally providing a plot that will improve immersion and emotional involvement through words and audio-visual design.
    /// <para>
    /// There are several aspects to quests as they can be repetitive, time-restricted or life affecting. Upon completion of
    /// a quest the player will receive a reward. Quests will provide environmental information and set the playfield to improve
    /// the character concept, while rewards will provide the player with the means to customize his character. Through quests
    /// the player will experience different environments, which will make a huge difference for the in-game appearance
    /// and presentation.
    /// </para>
    /// </summary>
    [ProtoContract]
    public sealed class QuestDefinition : RootDefinition
    {
        /// <summary>
        /// Internal constructor prevents developers from inheriting from this class.
        /// </summary>
        internal QuestDefinition()
        {
        }

        #region methods

        /// <summary>
        /// Checks whether every quest this quest depends on has an item in the given item manager with a non-zero status level.
        /// </summary>
        /// <param name="itemManager">The item manager to look the quest items up in.</param>
        /// <returns><c>true</c> if all quest dependencies are fulfilled; otherwise <c>false</c>.</returns>
        public bool HasQuestRequirements(ItemManager itemManager)
        {
            // A null manager is rejected at once instead of failing partway through the loop.
            if (null == itemManager)
            {
                throw new ArgumentNullException("itemManager");
            }

            // With no dependencies this returns true. Dependency ids that did not resolve were
            // already dropped, so they are never checked.
            foreach (QuestDefinition questDefinition in this.DependenciesOnOtherQuests)
            {
                QuestItem item = itemManager.J().C(questDefinition);
                // A quest with no item at all fails the check in the same way as one whose
                // QuestFinishedCount is 0.
                if (null == item || item.QuestFinishedCount == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets whether or not any category assigned to the current quest has the specified asset name.
        /// </summary>
        /// <param name="categoryAssetName">The asset name of the category to look for.</param>
        /// <returns><c>true</c> if one of the quest's categories has the given asset name.</returns>
        public bool IsContentsStore(string categoryAssetName)
        {
            // Plain ordinal equality on each category's Asset. Categories is built lazily on
            // first use.
            return this.Categories.Any(category => { return category.Asset.Equals(categoryAssetName); });
        }
        #endregion

        #region RootDefinition
        /// <summary>
        /// Gets the run-time type of the abstracted <see cref="RootItem"/> for this <see cref="RootDefinition"/>.
        /// </summary>
        /// <returns>The run-time type of the associated <see cref="RootItem"/> instances.</returns>
        public override Type A() { return typeof(QuestItem); }

        /// <summary>
        /// Gets the group that contains all quest definitions.
        /// </summary>
        /// <returns>The associated <see cref="QuestDefinitionGroup"/> instance, or null if the current instance is not
        /// bound to any <see cref="DefinitionManager"/> yet.</returns>
        public QuestDefinitionGroup GetQuestDefinitionGroup()
        {
            return (null == this.Manager) ? null : this.Manager.Quests;
        }

        /// <summary>
        /// When overridden, associates this <see cref="EntityDefinitionBase"/> instance with the specified <see cref="DefinitionManager"/>
        /// implementing its abstracted methods.
        /// </summary>
        /// <param name="definitionManager">The <see cref="DefinitionManager"/> this entity definition belongs to.</param>
        internal override void A(DefinitionManager definitionManager)
        {
            // A null manager leaves the quest unregistered.
            if (null != definitionManager)
            {
                // Implement abstract EntityDefinition (gets called when adding EntityDefinition to DefinitionManager)
                base.a(definitionManager);

                // Call implementations of RootDefinition
                this.GetQuestDefinitionGroup().Add(this);
                // The quest is registered both in the Quests group and in the shared Roots group.
                definitionManager.Roots.Add(this);
            }
        }
        #endregion

        #region definition @ PropertyContainer
        /// <summary>
        /// Defines the time a quest is delayed at the start. Set to zero means the quest starts immediately.
        /// </summary>
        [Property(PropertyName = "P103"),
        DefaultValue(0.0f),
        ProtoMember(103)]
        public float StartDelay
        {
            get { return this.internalQuestStartDelay; }
            internal set { this.internalQuestStartDelay = value; }
        }
        private float internalQuestStartDelay;


        /// <summary>
        /// Defines how often a quest can be completed. Set to zero means quests are repeatable til the end of days.
        /// </summary>
        [Property(PropertyName = "P104"),
        DefaultValue(0),
        ProtoMember(104)]
        public uint Loops
        {
            get { return this.internalQuestLoops; }
            internal set { this.internalQuestLoops = value; }
        }
        private uint internalQuestLoops;

        /// <summary>
        /// Gets the collection of root definitions that own this quest.
        /// </summary>
        public ICollection<RootDefinition> OwnerDefinitions
        {
            get
            {
                // Built once under SyncRoot with double-checked locking. Ids changed after the
                // first read are ignored.
                if (null == this.internalQuestOwnerDefinitionsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestOwnerDefinitionsList)
                        {
                            // A null id array gives an empty set.
                            int capacity = (null == this.questOwnerDefinitionIds) ? 0 : this.questOwnerDefinitionIds.Length;
                            // A hash set is used here, unlike the reward lists, so owner ids that
                            // resolve to the same definition appear only once.
                            EnhancedHashSet<RootDefinition> ownerDefinitions = new EnhancedHashSet<RootDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                // Owners are looked up in Roots, so any kind of root definition
                                // can own a quest. Ids that do not resolve are skipped.
                                RootDefinition rootDefinition = this.GetEntityDefinitionGroup().Roots.Get(this.questOwnerDefinitionIds[i]);
                                if (null != rootDefinition)
                                {
                                    ownerDefinitions.Add(rootDefinition);
                                }
                            }
                            this.internalQuestOwnerDefinitionsList = new ReadOnlyEnhancedHashSet<RootDefinition>(ownerDefinitions);
                        }
                    }
                }
                return this.internalQuestOwnerDefinitionsList;
            }
        }
        private ICollection<RootDefinition> internalQuestOwnerDefinitionsList;

        /// <summary>
        /// Envelope of <see cref="RootDefinition"/> identities.
        /// </summary>
        [Property(PropertyName = "P105"),
        ProtoMember(105)]
        internal uint[] questOwnerDefinitionIds
        {
            private get { return this.internalQuestOwnerDefinitionIds; }
            set { this.internalQuestOwnerDefinitionIds = value; }
        }
        private uint[] internalQuestOwnerDefinitionIds;


        /// <summary>
        /// Gets the collection of rewards which are granted when a <see cref="QuestItem"/> successfully finished.
        /// </summary>
        public ICollection<RewardDefinition> SuccessRewards
        {
            get
            {
                if (null == this.internalQuestSuccessRewardsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestSuccessRewardsList)
                        {
                            // A null id array gives an empty list. Ids that do not resolve are
                            // dropped, and duplicate ids stay.
                            int capacity = (null == this.questSuccessRewardDefinitionIds) ? 0 : this.questSuccessRewardDefinitionIds.Length;
                            List<RewardDefinition> successRewards = new List<RewardDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                RewardDefinition rewardDefinition = this.GetEntityDefinitionGroup().Rewards.Get(this.questSuccessRewardDefinitionIds[i]);
                                if (null != rewardDefinition)
                                {
                                    successRewards.Add(rewardDefinition);
                                }
                            }

                            this.internalQuestSuccessRewardsList = new ReadOnlyList<RewardDefinition>(successRewards);
                        }
                    }
                }

                return this.internalQuestSuccessRewardsList;
            }
        }
        private ICollection<RewardDefinition> internalQuestSuccessRewardsList;

        /// <summary>
        /// Envelope of <see cref="RewardDefinition"/> identities which represent your rewards when successfully finished quest.
        /// </summary>
        [Property(PropertyName = "P106"),
        ProtoMember(106)]
        internal uint[] questSuccessRewardDefinitionIds
        {
            private get { return this.internalQuestSuccessRewardDefinitionIds; }
            set { this.internalQuestSuccessRewardDefinitionIds = value; }
        }
        private uint[] internalQuestSuccessRewardDefinitionIds;


        /// <summary>
        /// Gets the collection of rewards which are granted when a <see cref="QuestItem"/> fails.
        /// </summary>
        public ICollection<RewardDefinition> FailureRewards
        {
            get
            {
                if (null == this.internalQuestFailureRewardsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestFailureRewardsList)
                        {
                            // A null id array gives an empty list. Ids that do not resolve are
                            // dropped, and duplicate ids stay.
                            int capacity = (null == this.questFailureRewardDefinitionIds) ? 0 : this.questFailureRewardDefinitionIds.Length;
                            List<RewardDefinition> failureRewards = new List<RewardDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                RewardDefinition rewardDefinition = this.GetEntityDefinitionGroup().Rewards.Get(this.questFailureRewardDefinitionIds[i]);
                                if (null != rewardDefinition)
                                {
                                    failureRewards.Add(rewardDefinition);
                                }
                            }

                            this.internalQuestFailureRewardsList = new ReadOnlyList<RewardDefinition>(failureRewards);
                        }
                    }
                }

                return this.internalQuestFailureRewardsList;
            }
        }
        private ICollection<RewardDefinition> internalQuestFailureRewardsList;

        /// <summary>
        /// Envelope of <see cref="RewardDefinition"/> identities which represent your rewards when quest failed.
        /// </summary>
        [Property(PropertyName = "P107"),
        ProtoMember(107)]
        internal uint[] questFailureRewardDefinitionIds
        {
            private get { return this.internalQuestFailureRewardDefinitionIds; }
            set { this.internalQuestFailureRewardDefinitionIds = value; }
        }
        private uint[] internalQuestFailureRewardDefinitionIds;


        /// <summary>
        /// Gets the time a quest needs to be finished.
        /// </summary>
        [Property(PropertyName = "P108"),
        DefaultValue(0.0f),
        ProtoMember(108)]
        public float QuestTimeDuration
        {
            get { return this.internalQuestTimeDuration; }
            internal set { this.internalQuestTimeDuration = value; }
        }
        private float internalQuestTimeDuration;


        /// <summary>
        /// Gets the collection of task definitions a <see cref="QuestItem"/> needs to progress to finish or to move to next phase.
        /// </summary>
        public ICollection<TaskDefinition> QuestObserveTasks
        {
            get
            {
                if (null == this.internalQuestObserveTasksList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestObserveTasksList)
                        {
                            // A null id array gives an empty list. Unknown task ids are skipped,
                            // and the order of the remaining ids is kept.
                            int capacity = (null == this.questObserveTaskDefinitionIds) ? 0 : this.questObserveTaskDefinitionIds.Length;
                            List<TaskDefinition> questObserveTasks = new List<TaskDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                TaskDefinition task = this.GetEntityDefinitionGroup().Tasks.Get(this.questObserveTaskDefinitionIds[i]);
                                if (null != task)
                                {
                                    questObserveTasks.Add(task);
                                }
                            }

                            this.internalQuestObserveTasksList = new ReadOnlyList<TaskDefinition>(questObserveTasks);
                        }
                    }
                }

                return this.internalQuestObserveTasksList;
            }
        }
        private ICollection<TaskDefinition> internalQuestObserveTasksList;

        /// <summary>
        /// Envelope of <see cref="TaskDefinition"/> identities which represent your quest to achieve.
        /// </summary>
        [Property(PropertyName = "P123"),
        ProtoMember(123)]
        internal uint[] questObserveTaskDefinitionIds
        {
            private get { return this.internalQuestObserveTaskDefinitionIds; }
            set { this.internalQuestObserveTaskDefinitionIds = value; }
        }
        private uint[] internalQuestObserveTaskDefinitionIds;


        /// <summary>
        /// Defines whether a quest is hidden to the player if <c>true</c>.
        /// </summary>
        [Property(PropertyName = "P131"),
        DefaultValue(false),
        ProtoMember(131)]
        public bool? IsQuestHidden
        {
            get { return this.internalIsQuestHidden; }
            internal set { this.internalIsQuestHidden = value; }
        }
        /// <summary>
        /// Nullable, but starts as false, so it is null only if set to null on purpose.
        /// </summary>
        private bool? internalIsQuestHidden = false;

        /// <summary>
        /// Defines whether or not a quest needs to get confirmed by the user if <c>true</c>.
        /// <para>Can be used for quests with story.</para>
        /// </summary>
        [Property(PropertyName = "P162"),
        DefaultValue(false),
        ProtoMember(162)]
        public bool? AwaitsConfirmation
        {
            get { return this.internalAwaitsConfirmation; }
            internal set { this.internalAwaitsConfirmation = value; }
        }
        /// <summary>
        /// Nullable, but starts as false, so it is null only if set to null on purpose.
        /// </summary>
        private bool? internalAwaitsConfirmation = false;

        /// <summary>
        /// Gets the collection of quest definitions a <see cref="QuestItem"/> needs to have completed before this quest is started.
        /// </summary>
        public ICollection<QuestDefinition> DependenciesOnOtherQuests
        {
            get
            {
                if (null == this.internalQuestFinishedDependenciesList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestFinishedDependenciesList)
                        {
                            // A null id array gives an empty list. Unknown quest ids are dropped,
                            // so a missing dependency is never required.
                            int capacity = (null == this.finishedQuestDependencyDefinitionIds) ? 0 : this.finishedQuestDependencyDefinitionIds.Length;
                            List<QuestDefinition> questDependenciesOnOtherQuests = new List<QuestDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                QuestDefinition questDefinition = this.GetEntityDefinitionGroup().Quests.Get(this.finishedQuestDependencyDefinitionIds[i]);
                                if (null != questDefinition)
                                {
                                    questDependenciesOnOtherQuests.Add(questDefinition);
                                }
                            }

                            this.internalQuestFinishedDependenciesList = new ReadOnlyList<QuestDefinition>(questDependenciesOnOtherQuests);
                        }
                    }
                }

                return this.internalQuestFinishedDependenciesList;
            }
        }
        private ICollection<QuestDefinition> internalQuestFinishedDependenciesList;

        /// <summary>
        /// Envelope of <see cref="QuestDefinition"/> identities.
        /// </summary>
        [Property(PropertyName = "P163"),
        ProtoMember(163)]
        internal uint[] finishedQuestDependencyDefinitionIds
        {
            private get { return this.internalFinishedQuestDependencyDefinitionIds; }
            set { this.internalFinishedQuestDependencyDefinitionIds = value; }
        }
        private uint[] internalFinishedQuestDependencyDefinitionIds;


        /// <summary>
        /// Gets the collection of category definitions assigned to this quest to help classify it.
        /// </summary>
        public ICollection<CategoryDefinition> Categories
        {
            get
            {
                if (null == this.internalQuestCategoryDefinitionsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestCategoryDefinitionsList)
                        {
                            // A null id array gives an empty list. Category ids that do not
                            // resolve are skipped.
                            int capacity = (null == this.questCategoryDefinitionIds) ? 0 : this.questCategoryDefinitionIds.Length;
                            List<CategoryDefinition> categories = new List<CategoryDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                CategoryDefinition task = this.GetEntityDefinitionGroup().Categories.Get(this.questCategoryDefinitionIds[i]);
                                if (null != task)
                                {
                                    categories.Add(task);
                                }
                            }

                            this.internalQuestCategoryDefinitionsList = new ReadOnlyList<CategoryDefinition>(categories);
                        }
                    }
                }

                return this.internalQuestCategoryDefinitionsList;
            }
        }
        private ICollection<CategoryDefinition> internalQuestCategoryDefinitionsList;

        /// <summary>
        /// Envelope of <see cref="CategoryDefinition"/> identities which classify your quest.
        /// </summary>
        [Property(PropertyName = "P170"),
        ProtoMember(170)]
        internal uint[] questCategoryDefinitionIds
        {
            private get { return this.internalQuestCategoryDefinitionIds; }
            set { this.internalQuestCategoryDefinitionIds = value; }
        }
        private uint[] internalQuestCategoryDefinitionIds;


        internal string Be { get { return QuestLocalizationOutroTag; } }

        public ICollection<TaskDefinition> f() { return QuestObserveTasks; }

        /// <summary>
        /// Gets the string table index when this quest has finished.
        /// </summary>
        [Property(PropertyName = "P193"),
        DefaultValue(""),
        ProtoMember(193)]
        public string QuestLocalizationOutroTag
        {
            get { return this.internalQuestLocalizationOutroTag; }
            internal set { this.internalQuestLocalizationOutroTag = value; }
        }
        private string internalQuestLocalizationOutroTag = String.Empty;


        /// <summary>
        /// Defines how often a single player can repeat this quest.
        /// </summary>
        [Property(PropertyName = "P197"),
        DefaultValue(0),
        ProtoMember(197)]
        public int QuestRepeatLimit
        {
            get { return this.internalQuestRepeatLimit; }
            internal set { this.internalQuestRepeatLimit = value; }
        }
        private int internalQuestRepeatLimit;


        /// <summary>
        /// Gets the collection of reward which are granted when a <see cref="QuestItem"/> is started for the first time only.
        /// </summary>
        public ICollection<RewardDefinition> FirstStartRewards
        {
            get
            {
                if (null == this.internalQuestFirstStartRewardsList)
                {
                    lock (this.SyncRoot)
                    {
                        if (null == this.internalQuestFirstStartRewardsList)
                        {
                            // A null id array gives an empty list. Ids that do not resolve are
                            // dropped, and duplicate ids stay.
                            int capacity = (null == this.questFirstStartRewardDefinitionIds) ? 0 : this.questFirstStartRewardDefinitionIds.Length;
                            List<RewardDefinition> firstStartRewards = new List<RewardDefinition>(capacity);
                            for (int i = 0; i < capacity; i++)
                            {
                                RewardDefinition rewardDefinition = this.GetEntityDefinitionGroup().Rewards.Get(this.questFirstStartRewardDefinitionIds[i]);
                                if (null != rewardDefinition)
                                {
                                    firstStartRewards.Add(rewardDefinition);
                                }
                            }

                            this.internalQuestFirstStartRewardsList = new ReadOnlyList<RewardDefinition>(firstStartRewards);
                        }
                    }
                }

                return this.internalQuestFirstStartRewardsList;
            }
        }
        private ICollection<RewardDefinition> internalQuestFirstStartRewardsList;

        /// <summary>
        /// Envelope of <see cref="RewardDefinition"/> identities when first-starting a quest.
        /// </summary>
        [Property(PropertyName = "P198"),
        ProtoMember(198)]
        internal uint[] questFirstStartRewardDefinitionIds
        {
            private get { return this.internalQuestFirstStartRewardDefinitionIds; }
            set { this.internalQuestFirstStartRewardDefinitionIds = value; }
        }
        private uint[] internalQuestFirstStartRewardDefinitionIds;
        #endregion
    }
}
