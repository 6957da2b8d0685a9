/*
 * Holds the stored state of one quest: finish, finished, start, declined and first-start-rewarded
 * times, a nullable result, a finish count and two lists of task ids. Each scalar value has an
 * internal property tagged for protobuf, a public read-only getter and a Set method. The Set
 * method writes the value and, if the item has a Manager, raises an UpdatedValue event carrying
 * this item's type list and the matching Property key. The two id lists are handed out as
 * ValueCollection wrappers that are built lazily over the raw lists. Attaching to an ItemManager
 * resolves the quest definition, attaches through the base class and passes the item to the quest
 * group and to itemManager.b().
 */
using Common.Collection;
using Common.Serialization;
using Common.Utility;
using Life.Model.Data;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Life.Model
{
    /// <summary>
    /// ProtoContract maps the ProtoMember-tagged internal properties below. The tag numbers
    /// identify fields in stored data, so renumbering one stops older data from reading back into
    /// it.
    /// </summary>
    [ProtoContract]
    public sealed class QuestItem : RootItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IBehaviourContainer behaviourContainer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private QuestViewState questViewState;

        /// <summary>
        /// Filled by c() from the base definition on first use and reused after that.
        /// </summary>
        private QuestDefinition castedDefinition;

        /// <summary>
        /// The long.MinValue start matches the DefaultValue on QuestTimeFinishInternal. A new item
        /// and one read without this field therefore hold the same value.
        /// </summary>
        private long internalQuestTimeFinish = long.MinValue;

        private long internalQuestTimeFinished;

        private bool? internalQuestResult;

        private uint internalQuestFinishedCount;

        /// <summary>
        /// Zero here and in DefaultValue. IsPendingForStart counts only values above zero as a
        /// start time.
        /// </summary>
        private long internalQuestTimeStart =0L;

        /// <summary>
        /// Created on the first read of FinishedTaskIdsList or FinishedTaskIdsListInternal. It
        /// wraps whichever raw list is held at that moment.
        /// </summary>
        private ValueCollection<uint> internalFinishedTaskIdsListCollection;

        /// <summary>
        /// Starts as an empty list so the list properties always have an object to lock on. The
        /// internal setter swaps in another list but never stores null.
        /// </summary>
        private List<uint> internalFinishedTaskIdsListValues = new List<uint>();

        private long internalQuestTimeDeclined;

        private ValueCollection<uint> internalRewardedTaskIdsListCollection;

        /// <summary>
        /// Same pattern as the finished list: an empty start and never null, because the setter
        /// replaces null with an empty list.
        /// </summary>
        private List<uint> internalRewardedTaskIdsListValues = new List<uint>();

        private long internalQuestFirstStartRewarded;

        /// <summary>
        /// One array shared by every QuestItem, base type first. It is returned by GetTypes and
        /// sent with each UpdatedValue event.
        /// </summary>
        static Type[] types = new Type[]
{
    typeof(RootItem),
    typeof(QuestItem)
};

        public IBehaviourContainer BehaviourContainer
        {
            get
            {
                return this.behaviourContainer;
            }
            internal set
            {
                this.behaviourContainer = value;
            }
        }

        public QuestViewState QuestViewState
        {
            get
            {
                return this.questViewState;
            }
            internal set
            {
                this.questViewState = value;
            }
        }

        public QuestViewState State { get { return this.QuestViewState; } }

        /// <summary>
        /// Reads Loops from the cast definition. For example, Loops 0 gives false and Loops 3 gives
        /// true.
        /// </summary>
        public bool IsPeriodic { get { return 0u < this.c().Loops; } }

        /// <summary>
        /// Returns the same value as QuestTimeStart.
        /// </summary>
        public long I() { return this.QuestTimeStart; }

        /// <summary>
        /// Only tile objects are destructed; a quest never has anything left to destroy.
        /// </summary>
        public long RemainingDestructionAmount { get { return 0L; } }

        /// <summary>
        /// Internal, so code outside this assembly cannot create quest items directly.
        /// </summary>
        internal QuestItem()
        {
        }

        /// <summary>
        /// True only when the start time is above zero. The default 0, and any negative time, give
        /// false; 1500 gives true.
        /// </summary>
        public bool IsPendingForStart()
        {
            return 0L < this.QuestTimeStart;
        }

        /// <summary>
        /// Appends the quest fields to the base text using the format string from za.bhw.yL(). Both
        /// id lists are joined with the separator from za.bhw.ACq(). The array order fixes
        /// placeholder indices 0 to 5, so reordering the array changes the output.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + string.Format(za.bhw.yL(), new object[]
            {
                this.QuestTimeFinish,
                this.QuestTimeFinished,
                CollectionHelper.Join(this.FinishedTaskIdsList, za.bhw.ACq()),
                CollectionHelper.Join(this.RewardedTaskIdsList, za.bhw.ACq()),
                this.QuestTimeStart,
                this.QuestResult
            });
        }

        public new QuestDefinition Definition { get { return c(); } }
        /// <summary>
        /// Casts the base definition once and caches the result. A definition of another type
        /// throws InvalidCastException. While the definition is null, the cache stays null and the
        /// cast runs again on every call.
        /// </summary>
        public QuestDefinition c()
        {
                if (null == this.castedDefinition)
                {
                    this.castedDefinition = (QuestDefinition)this.definition;
                }
                return this.castedDefinition;
        }

        /// <summary>
        /// Null when the item has no Manager; otherwise the result of Manager.J().
        /// </summary>
        public QuestItemGroup QuestItemGroup
        {
            get
            {
                return (base.Manager != null) ? base.Manager.J() : null;
            }
        }

        /// <summary>
        /// Both methods return the same static array instance.
        /// </summary>
        internal override Type[] A() => GetTypes();
        internal Type[] GetTypes()
        {
            return QuestItem.types;
        }

        internal override ItemManager.PersistenceType a()
        {
            return ItemManager.PersistenceType.Archivable;
        }

        /// <summary>
        /// A null manager makes this a no-op.
        /// </summary>
        internal override void A(ItemManager itemManager)
        {
            if (itemManager != null)
            {
                QuestDefinition questDefinition = null;
                // When base.aO is nonzero, the definition is looked up first. A failed lookup
                // returns before any attach step, so the item stays unattached. When aO is zero,
                // no definition is looked up or applied.
                if (0u < base.aO)
                {
                    questDefinition = itemManager.Definitions.Quests.A(base.aO);
                    if (null == questDefinition)
                    {
                        return;
                    }
                }
                // The base attach runs before the definition is applied and before the group is
                // read.
                base.a(itemManager);
                if (0u < base.aO && itemManager != null)
                {
                    base.A(questDefinition);
                }
                // QuestItemGroup is read only after base.a(itemManager). It yields null if Manager
                // is still unset at that point.
                this.QuestItemGroup.a(this);
                itemManager.b().a(this);
            }
        }

        /// <summary>
        /// Tag 109. Because the value equals its DefaultValue of long.MinValue while unset, it is
        /// left out of the stream until it is set.
        /// </summary>
        [ProtoMember(109), DefaultValue(long.MinValue), Property(PropertyName = "P109")]
        internal long QuestTimeFinishInternal
        {
            get
            {
                return this.internalQuestTimeFinish;
            }
            set
            {
                this.internalQuestTimeFinish = value;
            }
        }

        public long QuestTimeFinish
        {
            get
            {
                return this.QuestTimeFinishInternal;
            }
        }

        /// <summary>
        /// Writes first, then notifies. A detached item (Manager null) takes the value without
        /// raising any event.
        /// </summary>
        public void SetQuestTimeFinish(long value)
        {
            this.QuestTimeFinishInternal = value;
            if (base.Manager != null)
            {
                // The new value is boxed into the event, together with this type's shared type
                // array and the Property key for the finish time.
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestTimeFinish, value);
            }
        }

        /// <summary>
        /// Tag 110. The default of 0 means a finished time has not been recorded.
        /// </summary>
        [ProtoMember(110), DefaultValue(0), Property(PropertyName = "P110")]
        internal long QuestTimeFinishedInternal
        {
            get
            {
                return this.internalQuestTimeFinished;
            }
            set
            {
                this.internalQuestTimeFinished = value;
            }
        }

        public long QuestTimeFinished
        {
            get
            {
                return this.QuestTimeFinishedInternal;
            }
        }

        /// <summary>
        /// Same write-then-notify order as SetQuestTimeFinish, using the QuestQuestTimeFinished
        /// key.
        /// </summary>
        public void SetQuestTimeFinished(long value)
        {
            this.QuestTimeFinishedInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestTimeFinished, value);
            }
        }

        /// <summary>
        /// Three states: null (the default, left out of the stream), true or false.
        /// </summary>
        [ProtoMember(121), DefaultValue(null), Property(PropertyName = "P121")]
        internal bool? QuestResultInternal
        {
            get
            {
                return this.internalQuestResult;
            }
            set
            {
                this.internalQuestResult = value;
            }
        }

        public bool? QuestResult
        {
            get
            {
                return this.QuestResultInternal;
            }
        }

        /// <summary>
        /// The nullable value is boxed, so event listeners can receive null.
        /// </summary>
        public void SetQuestResult(bool? value)
        {
            this.QuestResultInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestResult, value);
            }
        }

        /// <summary>
        /// Tag 122. An unsigned count that starts at 0.
        /// </summary>
        [ProtoMember(122), DefaultValue(0), Property(PropertyName = "P122")]
        internal uint QuestFinishedCountInternal
        {
            get
            {
                return this.internalQuestFinishedCount;
            }
            set
            {
                this.internalQuestFinishedCount = value;
            }
        }

        public uint QuestFinishedCount
        {
            get
            {
                return this.QuestFinishedCountInternal;
            }
        }

        /// <summary>
        /// Stores the given count as it is, with no range check. Any incrementing is done by the
        /// caller before this call.
        /// </summary>
        public void SetQuestFinishedCount(uint value)
        {
            this.QuestFinishedCountInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestFinishedCount, value);
            }
        }

        [ProtoMember(124), DefaultValue(0), Property(PropertyName = "P124")]
        internal long QuestTimeStartInternal
        {
            get
            {
                return this.internalQuestTimeStart;
            }
            set
            {
                this.internalQuestTimeStart = value;
            }
        }

        public long QuestTimeStart
        {
            get
            {
                return this.QuestTimeStartInternal;
            }
        }

        /// <summary>
        /// Setting this above zero makes IsPendingForStart return true.
        /// </summary>
        public void SetQuestTimeStart(long value)
        {
            this.QuestTimeStartInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestTimeStart, value);
            }
        }

        /// <summary>
        /// The lock on the raw list keeps two threads from each creating a wrapper. The wrapper is
        /// returned after the lock is released.
        /// </summary>
        public ICollection<uint> FinishedTaskIdsList
        {
            get
            {
                object obj = this.internalFinishedTaskIdsListValues;
                lock (obj)
                {
                    if (null == this.internalFinishedTaskIdsListCollection)
                    {
                        this.internalFinishedTaskIdsListCollection = new ValueCollection<uint>(this, this.internalFinishedTaskIdsListValues);
                    }
                }
                return this.internalFinishedTaskIdsListCollection;
            }
        }

        /// <summary>
        /// Tag 125. The getter makes sure the wrapper exists, then returns the result of
        /// MovedToIfChanged given a fresh empty list.
        /// </summary>
        [ProtoMember(125), DefaultValue(null), Property(PropertyName = "P125")]
        internal List<uint> FinishedTaskIdsListInternal
        {
            get
            {
                object obj = this.internalFinishedTaskIdsListValues;
                lock (obj)
                {
                    if (null == this.internalFinishedTaskIdsListCollection)
                    {
                        this.internalFinishedTaskIdsListCollection = new ValueCollection<uint>(this, this.internalFinishedTaskIdsListValues);
                    }
                }
                return this.internalFinishedTaskIdsListCollection.MovedToIfChanged(new List<uint>());
            }
            // Replaces the raw list under a lock on the list being replaced. A null value becomes
            // an empty list, which keeps later locks and wrapper creation working.
            set
            {
                object obj = this.internalFinishedTaskIdsListValues;
                lock (obj)
                {
                    if (null != value)
                    {
                        this.internalFinishedTaskIdsListValues = value;
                    }
                    else
                    {
                        this.internalFinishedTaskIdsListValues = new List<uint>();
                    }
                }
            }
        }

        /// <summary>
        /// Tag 171. The default of 0 means no decline time has been recorded.
        /// </summary>
        [ProtoMember(171), DefaultValue(0), Property(PropertyName = "P171")]
        internal long QuestTimeDeclinedInternal
        {
            get
            {
                return this.internalQuestTimeDeclined;
            }
            set
            {
                this.internalQuestTimeDeclined = value;
            }
        }

        public long QuestTimeDeclined
        {
            get
            {
                return this.QuestTimeDeclinedInternal;
            }
        }

        /// <summary>
        /// Same write-then-notify order as the other setters, using the QuestQuestTimeDeclined key.
        /// </summary>
        public void SetQuestTimeDeclined(long value)
        {
            this.QuestTimeDeclinedInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestTimeDeclined, value);
            }
        }

        /// <summary>
        /// Built the same lazy, locked way as FinishedTaskIdsList, but over the rewarded-ids list.
        /// </summary>
        public ICollection<uint> RewardedTaskIdsList
        {
            get
            {
                object obj = this.internalRewardedTaskIdsListValues;
                lock (obj)
                {
                    if (null == this.internalRewardedTaskIdsListCollection)
                    {
                        this.internalRewardedTaskIdsListCollection = new ValueCollection<uint>(this, this.internalRewardedTaskIdsListValues);
                    }
                }
                return this.internalRewardedTaskIdsListCollection;
            }
        }

        /// <summary>
        /// Tag 176. It mirrors FinishedTaskIdsListInternal: MovedToIfChanged on read, and null
        /// turned into an empty list on write.
        /// </summary>
        [ProtoMember(176), DefaultValue(null), Property(PropertyName = "P176")]
        internal List<uint> RewardedTaskIdsListInternal
        {
            get
            {
                object obj = this.internalRewardedTaskIdsListValues;
                lock (obj)
                {
                    if (null == this.internalRewardedTaskIdsListCollection)
                    {
                        this.internalRewardedTaskIdsListCollection = new ValueCollection<uint>(this, this.internalRewardedTaskIdsListValues);
                    }
                }
                return this.internalRewardedTaskIdsListCollection.MovedToIfChanged(new List<uint>());
            }
            set
            {
                object obj = this.internalRewardedTaskIdsListValues;
                lock (obj)
                {
                    if (null != value)
                    {
                        this.internalRewardedTaskIdsListValues = value;
                    }
                    else
                    {
                        this.internalRewardedTaskIdsListValues = new List<uint>();
                    }
                }
            }
        }

        /// <summary>
        /// Tag 199. Defaults to 0.
        /// </summary>
        [ProtoMember(199), DefaultValue(0), Property(PropertyName = "P199")]
        internal long QuestFirstStartRewardedInternal
        {
            get
            {
                return this.internalQuestFirstStartRewarded;
            }
            set
            {
                this.internalQuestFirstStartRewarded = value;
            }
        }

        public long QuestFirstStartRewarded
        {
            get
            {
                return this.QuestFirstStartRewardedInternal;
            }
        }

        /// <summary>
        /// Same write-then-notify order as the other setters, using the
        /// QuestQuestFirstStartRewarded key.
        /// </summary>
        public void SetQuestFirstStartRewarded(long value)
        {
            this.QuestFirstStartRewardedInternal = value;
            if (base.Manager != null)
            {
                base.Manager.A(ItemManager.Event.UpdatedValue, this.GetTypes(), this, Property.QuestQuestFirstStartRewarded, value);
            }
        }
    }
}
