using System;
using Common.Utility;
using System.Collections.Generic;
using Common.Serialization;
using System.IO;
using Common.Collection;
using System.Collections;
using Common.Diagnostics;
using Common.Linq;

namespace Life.Model.Progress
{
    /// <summary>
    /// A wrapper over <ocde>SerializationMeta</ocde> to be used inside <code>PlayerProfile.ProgressList</code>.
    /// </summary>
    public sealed class ProgressEntity : IComparable
    {
        private readonly IProgressSlot slot;
        /// <summary>
        /// <ocde>SerializationHandlerBase</ocde> used to deserialize <code>SerializeMeta</code>.
        /// </summary>
        internal IProgressIO IO { get; private set; }

        internal ProgressEntity(IProgressIO io, IProgressSlot slot)
        {
            this.IO = io;
            this.slot = slot;
        }

        internal bool IsEmpty { get { return null == this.slot.DataStream || 0L == this.slot.DataStream.Length; } }

        internal ProgressMeta Meta
        {
            get { return this.slot.Meta; }
        }
        /// <summary>
        /// Returns the player's progress Preferences hashtable
        /// </summary>
        internal IList<ProgressPreferenceItem> Preferences
        {
            get { return this.slot.Preferences; }
        }

        /// <summary>
        /// Returns the way this progress was serialized.
        /// </summary>
        /// <returns></returns>
        internal ProgressSerializationType GetSerializationType()
        {
            return this.slot.Meta.SerializationType;
        }

        /// <summary>
        /// Returns the content stream.
        /// </summary>
        internal Stream GetStreamContent()
        {
            // Rewinds the shared slot stream so every reader starts at byte zero; readers must not
            // rely on an earlier position.
            this.slot.DataStream.Position = 0;
            return this.slot.DataStream;
        }

        /// <summary>
        /// Returns true if the progress has never been synchronized or has no content hash.
        /// </summary>
        /// <returns></returns>
        internal bool IsValid()
        {
            // True when either the id is zero or the hash is missing, so an entity with no hash
            // counts as valid without any check.
            return this.slot.Meta.Id == 0
                || String.IsNullOrEmpty(this.slot.Meta.ContentHash);
        }

        internal bool UpdateIsValid()
        {
            // Recomputes the hash over the slot bytes and compares it with the stored hash.
            return HashHelper.ValidateSum(this.slot.DataStream.ToByteArray(), this.slot.Meta.ContentHash);
        }

        public override string ToString()
        {
            return string.Format(@"ProgressEntity value:[{0}] ticks:[{1}] meta:[{2}]", this.IO, this.slot.Order, this.Meta);
        }

        public int CompareTo(object obj)
        {
            var value = obj as ProgressEntity;
            if (value != null)
            {
                // Negated so a higher Value sorts first; non-entities compare equal to everything.
                return (this.slot.Meta.Value.CompareTo(value.slot.Meta.Value)) * -1;
            }
            else
                return 0;
        }
    }

    /// <summary>
    /// <code>LinkedList</code> of <code>ProgressEntity</code> stored on <code>PlayerProfile</code>.
    /// The list cannot exceed <code>MaxRotations</code> quantity.
    /// </summary>
    [Serializable]
    internal sealed class ProgressEntityList : LinkedList<ProgressEntity>
    {
        private readonly int versionCode;

        /// <summary>
        /// Max entity to keep registered.
        /// </summary>
        public int MaxRotations
        {
            get;
            set;
        }

        /// <summary>
        /// History item Ids
        /// </summary>
        private long highestId = 1;

        public ProgressEntityList(ProgressConfig config)
        {
            this.MaxRotations = (int)config.Rotations;
            this.versionCode = config.VersionCode;
        }

        public void A(IProgressIO ioHander, Action<ICollection<ProgressEntity>> onLoaded)
        {
            ioHander.Load(slotsGroup =>
            {
                var progresses = new List<ProgressEntity>();

                foreach (var slot in slotsGroup)
                {
                    var prog = new ProgressEntity(ioHander, slot);
                    progresses.Add(prog);
                }

                onLoaded(progresses);
            });
        }

        /// <summary>
        /// Fills this entity-list with entities detected by the handler
        /// which will be sorted according to their value, ticks and id.
        /// </summary>
        /// <param name="entities">Entities collection to use</param>
        public void A(ICollection<ProgressEntity> entities)
        {
            if (entities.Count > 0)
            {
                // Loaded and existing entries are merged and ordered by value, then time, then id,
                // all highest first; MaxRotations is not applied here.
                var all = entities.Concat(this).OrderByDescending(p => p.Meta.Value).ThenByDescending(p => p.Meta.Ticks).ThenByDescending(p => p.Meta.Id).ToList();

                // Cleared only after the merged list is built, because the query reads this list
                // lazily.
                this.Clear();
                foreach (ProgressEntity entity in all)
                {
                    // Tracks the largest loaded id so Generate never reuses one; this starts at 1,
                    // so the first new id is at least 2.
                    this.highestId = Math.Max(this.highestId, entity.Meta.Id);
                    this.AddLast(entity);
                }
            }
        }

        /// <summary>
        /// Generates a new <code>ProgressEntity</code> referenced by all the given handlers.
        /// </summary>
        /// <param name="stream"></param>
        internal void A(Stream stream, ProgressSerializationType serializationType, long score, string owner, IList<ProgressPreferenceItem> preferences, params IProgressIO[] handlers)
        {
            // The id is taken before any write, so a failed write still uses up a number.
            this.highestId++;
            var meta = new ProgressMeta
            {
                Id = highestId,
                SerializationType = serializationType,
                Value = score,
                Ticks = DateTime.UtcNow.Ticks,
                VersionCode = this.versionCode,
                PrivateOwner = owner
            };

            foreach (var handler in handlers)
            {
                // Each handler reports back through PostInsert, so one Generate call can add one
                // entity per handler that succeeded.
                handler.Save(stream, meta, preferences, this.PostInsert);
            }
        }
        /// <summary>
        /// Enqueues a new entity if it has been successfully written.
        /// </summary>
        private void PostInsert(bool success, IProgressIO io, IProgressSlot slot)
        {
            if (success)
            {
                if (slot != null)
                {
                    var entity = new ProgressEntity(io, slot);
                    // The newest entry goes to the front regardless of its score, so after inserts
                    // the list is not sorted by value.
                    this.AddFirst(entity);
                    if (this.Count > this.MaxRotations)
                    {
                        // Removes one entry per insert, which keeps the cap only if the list was
                        // within it beforehand; Load can leave it larger.
                        this.RemoveLast();
                    }
                }
            }
        }

        public IEnumerator<ProgressEntity> a()
        {
            foreach (var item in this)
            {
                yield return item;
            }
        }

    }
}
