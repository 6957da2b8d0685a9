/*
 * Keeps a shared ProgressEntityList of stored progress copies fetched from three IProgressIO
 * handlers (local, cloud, remote), which are picked by ProgressSource, and guards that list with
 * syncRoot. Initialize must finish before Load: it fetches from every handler and sets
 * IsInitialized once all fetches have reported back. Saving snapshots the persistent item groups
 * into a SaveJobState, serializes each group with protobuf into one entry of an in-memory zip and
 * stores the archive through one handler. Loading reads the zip entries of the first usable entity
 * back into the ItemManager, using a deserializer chosen by that entity's serialization type.
 * ProgressMeta holds per-copy metadata, and ProgressResult collects exceptions under a status that
 * only rises.
 */
namespace Life.Model {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;
    using Common.Linq;
    using Common.Serialization;
    using Common.Utility;
    using Data;
    using Progress;
    using za;

    public sealed class ProgressManager {
        private const ProgressSerializationType TargetType = ProgressSerializationType.ProtoBuf;
        /// <summary>
        /// Zip compression level shared by all instances; the static constructor sets it to None,
        /// so archives are stored uncompressed.
        /// </summary>
        private static Ionic.Zlib.CompressionLevel compressionLevel;
        /// <summary>
        /// Guards progressList and the settings writes made alongside it, across the fetch
        /// callbacks and the public calls; it is still held while Initialize's completion callback
        /// runs.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Separate lock for the persistent group cache, so building the cache doesn't wait on
        /// syncRoot.
        /// </summary>
        private readonly object groupCacheSyncRoot = new object();
        private readonly ProgressEntityList progressList;
        private readonly IProgressIO localHandler;
        private readonly IProgressIO remoteHandler;
        private readonly IProgressIO cloudHandler;
        private readonly ProgressConfig config;
        private readonly SettingManager settingManager;
        /// <summary>
        /// Built on the first GetPersistentGroups call and reused afterwards, whatever manager is
        /// passed later.
        /// </summary>
        private ReadOnlyCollection<IItemGroupCollection> cachedPersistentGroups;
        /// <summary>
        /// Multicast backing delegates for the two events; when several handlers subscribe, only
        /// the last handler's return value reaches the caller.
        /// </summary>
        private Func<ItemManager, bool> ValidateProgressContent;
        private Func<ItemManager, long> CalculateProgressValue;

        public ProgressManager(ProgressConfig config, SettingManager settings,
                               IProgressIO localHandler, IProgressIO remoteHandler, IProgressIO cloudHandler) {
            // Each handler receives the config before it is stored; Initialize later sums the
            // handlers' Count values.
            localHandler.Initialize(config);
            cloudHandler.Initialize(config);
            remoteHandler.Initialize(config);
            this.config = config; this.settingManager = settings;
            this.localHandler = localHandler;
            this.cloudHandler = cloudHandler;
            this.remoteHandler = remoteHandler;

            this.progressList = new ProgressEntityList(config);
        }

        public event Func<ItemManager, bool> ValidatingProgressContent {
            add { this.ValidateProgressContent += value; }
            remove { this.ValidateProgressContent -= value; }
        }

        public event Func<ItemManager, long> CalculatingProgressValue {
            add { this.CalculateProgressValue += value; }
            remove { this.CalculateProgressValue -= value; }
        }

        public string PrivateOwnership { get; set; }
        /// <summary>
        /// Remote and Cloud map to their own handlers; any other source, Local included, falls back
        /// to the local handler.
        /// </summary>
        private IProgressIO GetHandler(ProgressSource source) {
            switch (source) {
                case ProgressSource.Remote:
                    return this.remoteHandler;
                case ProgressSource.Cloud:
                    return this.cloudHandler;
            }

            return this.localHandler;
        }
        /// <summary>
        /// Returns 0 when nothing subscribed to CalculatingProgressValue; PrepareSave stores this
        /// value in the save state.
        /// </summary>
        private Int64 CalculateValue(ItemManager manager) {
            if (null != this.CalculateProgressValue)
                return this.CalculateProgressValue(manager);

            return 0L;
        }

        public Int32 Count { get { return this.progressList.Count; } }

        public Boolean IsInitialized { get; private set; }

        public Boolean HasItems { get; private set; }

        /// <summary>
        /// Returns null before initialization or when no loaded entity belongs to the source's
        /// handler. When several entities match, the first in list order wins.
        /// </summary>
        public ProgressMeta GetMeta(ProgressSource source) {
            if (this.IsInitialized) {
                var handler = this.GetHandler(source);

                lock (this.syncRoot) {
                    var entity = Enumerable.FirstOrDefault<ProgressEntity>(this.progressList, item => item.IO == handler);

                    if (null != entity)
                        return entity.Meta;
                }
            }

            return null;
        }

        /// <summary>
        /// Reports true only when two entities name different non-empty private owners, compared
        /// ignoring case. Owners "X", "x" and "" give false, while "X" and "Y" give true.
        /// </summary>
        public Boolean HasConflictingOwnership() {
            lock (this.syncRoot) {
                String name = null;

                foreach (var progressEntity in this.progressList) {
                    if (!String.IsNullOrEmpty(progressEntity.Meta.PrivateOwner)) {
                        if (null == name) {
                            name = progressEntity.Meta.PrivateOwner;
                        } else if (0 != String.Compare(name, progressEntity.Meta.PrivateOwner, true)) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Drops every loaded entity fetched by that source's handler and fetches nothing, so
        /// GetMeta returns null for that source until entities are added again.
        /// </summary>
        public void Reload(ProgressSource source) {
            var handler = this.GetHandler(source);

            lock (this.syncRoot) {
                CollectionHelper.RemoveAll<ProgressEntity>(this.progressList, entity => entity.IO == handler);
            }
        }

        /// <summary>
        /// The counter starts at the combined Count of all three handlers, and each callback into
        /// InitializeImpl counts against it. It is set up before any fetch starts.
        /// </summary>
        public void Initialize(ItemManager manager, Action callback) {
            var state = new FetchState {
                Counter = new InterlockerCounter(this.localHandler.Count + this.cloudHandler.Count + this.remoteHandler.Count),
                Callback = callback
            };

            this.progressList.A(this.localHandler, entities => this.InitializeImpl(entities, state));
            this.progressList.A(this.cloudHandler, entities => this.InitializeImpl(entities, state));
            this.progressList.A(this.remoteHandler, entities => this.InitializeImpl(entities, state));
        }

        /// <summary>
        /// Merges each fetched batch into the list under syncRoot. On the call for which
        /// state.Counter.Lock() returns true, it sets IsInitialized and runs the caller's callback
        /// while syncRoot is still held.
        /// </summary>
        private void InitializeImpl(ICollection<ProgressEntity> entities, FetchState state) {
            lock (this.syncRoot) {
                this.progressList.A(entities);

                if (state.Counter.Lock()) {
                    this.IsInitialized = true;
                    if (null != state.Callback) {
                        state.Callback();
                    }
                }
            }
        }

        private sealed class FetchState {
            public InterlockerCounter Counter;
            public Action Callback;
        }

        /// <summary>
        /// Tries the loaded entities in list order and stops at the first one that deserializes and
        /// passes validation. A failing entity only adds a warning, and the next one is tried.
        /// </summary>
        public ProgressResult Load(ItemManager manager) {
            var result = new ProgressResult();

            // Stays null when every entity is empty, so having nothing to load reports no failure;
            // false means at least one entity was tried and none succeeded.
            Boolean? valid = null;

            // Not being initialized marks the result as failed, but the loop still runs over
            // whatever entities are already loaded.
            if (!this.IsInitialized) {
                result.AddException(new InvalidOperationException(Strings.C1732), ProgressResult.ErrorStatus.Warnings);
                result.Escalate(ProgressResult.ErrorStatus.Failure);
            }

            lock (this.syncRoot) {
                var enumerator = this.progressList.a();

                while (enumerator.MoveNext()) {
                    var progressEntity = enumerator.Current;

                    if (progressEntity.IsEmpty)
                        continue;

                    valid = false;

                    using (var deserializer = CreateDeserializer(progressEntity.GetSerializationType())) {
                        try {
                            // A copy with a newer version code ends the whole search; valid stays
                            // false, so the result escalates to Failure even if later entities
                            // could have loaded.
                            if (progressEntity.Meta.VersionCode > this.config.VersionCode) {
                                result.AddException(new InvalidVersionException(progressEntity.Meta.VersionCode), ProgressResult.ErrorStatus.Warnings);
                                break;
                            }

                            // The deserializer fills manager as it reads. When content is
                            // rejected, manager.B() runs before the throw, and the catch below
                            // turns the exception into a warning.
                            if (deserializer.A(manager, this.ReadEntries(progressEntity))) {
                                if (null != this.ValidateProgressContent && !this.ValidateProgressContent(manager)) {
                                    manager.B();
                                    throw new InvalidContentException(progressEntity);
                                }

                                // Preferences are applied only from the entity that loaded, with
                                // each stored Index cast back to Setting.
                                foreach (var preferenceItem in progressEntity.Preferences) {
                                    this.settingManager.Set((Setting) preferenceItem.Index, preferenceItem.Value);
                                }

                                valid = true;
                                this.HasItems = true;

                                break;
                            }
                        } catch (Exception e) {
                            result.AddException(e, ProgressResult.ErrorStatus.Warnings);
                        }
                    }
                }
            }

            // Escalates only when an entity was tried and none loaded: null (nothing to load)
            // keeps the current status, while false becomes Failure.
            if (!valid.GetValueOrDefault() && valid.HasValue)
                result.Escalate(ProgressResult.ErrorStatus.Failure);

            return result;
        }

        /// <summary>
        /// Fetches from the source's handler and reports through callback whether a fetched copy is
        /// newer than the first loaded entity.
        /// </summary>
        public void Compare(Action<Boolean, ProgressMeta, ProgressSource> callback, ProgressSource source) {
            lock (this.syncRoot) {
                var state = new FetchCompareState {
                    Counter = new InterlockerCounter(this.cloudHandler.Count),
                    Callback = callback,
                    ProgressEntities = new List<ProgressEntity>(),
                    Source = source
                };

                this.progressList.A(this.GetHandler(source), entities => this.CompareImpl(entities, state));
            }
        }

        private sealed class FetchCompareState {
            public List<ProgressEntity> ProgressEntities;
            public InterlockerCounter Counter;
            public Action<Boolean, ProgressMeta, ProgressSource> Callback;
            public ProgressSource Source;
        }

        /// <summary>
        /// Accumulates fetched batches until state.Counter.Lock() returns true, then picks what to
        /// report.
        /// </summary>
        private void CompareImpl(ICollection<ProgressEntity> entities, FetchCompareState state) {
            lock (this.syncRoot) {
                state.ProgressEntities.AddRange(entities);

                if (state.Counter.Lock()) {
                    var newer = false;

                    // With no entity loaded yet, no fetched copy counts as newer.
                    var latestEntity = null == this.progressList.First ? null : this.progressList.First.Value;
                    ProgressMeta foundEntity = null;
                    ProgressMeta firstEntity = null;

                    foreach (var progressEntity in state.ProgressEntities) {
                        if (null == firstEntity)
                            firstEntity = progressEntity.Meta;

                        // A negative result marks the fetched copy as newer. The first such copy
                        // is reported with newer set to true; otherwise the first fetched meta is
                        // reported with false, or null if nothing was fetched.
                        var cmp = progressEntity.CompareTo(latestEntity);

                        if (0 > cmp) {
                            foundEntity = progressEntity.Meta;
                            newer = true;
                            break;
                        }
                    }

                    if (null == foundEntity)
                        foundEntity = firstEntity;

                    if (null != state.Callback)
                        state.Callback(newer, foundEntity, state.Source);
                }
            }
        }

        /// <summary>
        /// Prepares and saves in one step with no callback. Any exception, including one from
        /// PrepareSave, is returned as a Failure result instead of being thrown.
        /// </summary>
        public ProgressResult Save(ProgressSource destination, ItemManager manager, Boolean overwrite) {
            try {
                return this.SaveImpl(this.PrepareSave(destination, manager, null, overwrite));
            } catch (Exception e) {
                var result = new ProgressResult();
                result.AddException(e, ProgressResult.ErrorStatus.Failure);
                return result;
            }
        }

        /// <summary>
        /// Saves a state built earlier by PrepareSave, returning exceptions as a Failure result.
        /// </summary>
        public ProgressResult Save(SaveJobState state) {
            try {
                return this.SaveImpl(state);
            } catch (Exception e) {
                var result = new ProgressResult();
                result.AddException(e, ProgressResult.ErrorStatus.Failure);
                return result;
            }
        }

        /// <summary>
        /// Captures the group items, the calculated value, the destination, the callback, the
        /// private owner setting (read as a string) and the overwrite flag up front, so the save
        /// can run later through Save(SaveJobState).
        /// </summary>
        public SaveJobState PrepareSave(ProgressSource destination, ItemManager manager, Action<ProgressResult> callback,
                                     Boolean overwrite) {
            var state = new SaveJobState();

            state.A(this.GetPersistentGroups(manager));
            state.A(this.CalculateValue(manager));
            state.A(destination);
            state.A(callback);
            state.A(this.settingManager.Get(this.config.PrivateOwnerSetting) as String);
            state.A(overwrite);

            return state;
        }

        private ProgressResult SaveImpl(SaveJobState state) {
            IProgressSerializer serializer = null;

            // Serializes with protobuf, and passes the same type on so the list records how the
            // stored archive was serialized.
            using (serializer = CreateSerializer(ProgressSerializationType.ProtoBuf)) {
                return this.SaveImpl(state, serializer, ProgressSerializationType.ProtoBuf);
            }
        }

        private ProgressResult SaveImpl(SaveJobState state, IProgressSerializer serializer, ProgressSerializationType serializationType) {
            if (null == state)
                throw new ArgumentNullException("state");

            var result = new ProgressResult();

            try {
                // Builds the zip in memory with one entry per non-empty group, then stores the
                // archive through the destination handler.
                using (var zip = new Ionic.Zip.ZipFile()) {
                    zip.AlternateEncodingUsage = Ionic.Zip.ZipOption.Always;
                    zip.CompressionLevel = compressionLevel;

                    var stream = new MemoryStream();

                    // When PrivateOwnership is set, entries are encrypted using it as the
                    // password.
                    if (!String.IsNullOrEmpty(this.PrivateOwnership)) {
                        zip.Encryption = Ionic.Zip.EncryptionAlgorithm.PkzipWeak;
                        zip.Password = this.PrivateOwnership;
                    }

                    foreach (var dictionaryEntry in state.A()) {
                        var group = dictionaryEntry.Key;
                        var items = dictionaryEntry.Value;

                        // Empty groups get no entry in the archive.
                        if (0 < items.Count) {
                            // The serialized stream is rewound so the zip reads it from the start
                            // when it saves.
                            var serialized = serializer.A(items);
                            serialized.Flush();
                            serialized.Position = 0L;

                            // The entry name comes from the group type's GroupNameAttribute. When
                            // an item has no definition id, the JSON deserializer looks up its
                            // group by this entry name.
                            var entry = zip.AddEntry(GroupNameAttribute.A(group.GetType()), serialized);
                            entry.AlternateEncoding = Encoding.GetEncoding(Strings.C1589);
                            entry.AlternateEncodingUsage = Ionic.Zip.ZipOption.Always;
                        }
                    }

                    // Rewound after saving so the list reads the archive from its beginning.
                    zip.Save(stream);
                    stream.Flush();
                    stream.Position = 0L;

                    lock (this.syncRoot) {
                        // Stores the archive only through the destination's handler, together with
                        // the current changed preferences; settings are saved under the same lock.
                        this.progressList.A(stream, serializationType, state.B(), state.b(), this.GetPreferenceItems(), new IProgressIO[] { this.GetHandler(state.a()) });

                        // Only remote saves stamp LastProgressSavedRemote, using UTC ticks.
                        if (state.a() == ProgressSource.Remote)
                            this.settingManager.Set(Setting.LastProgressSavedRemote, DateTime.UtcNow.Ticks);

                        this.settingManager.Save();
                    }
                }
            } catch (Exception e) {
                result.AddException(e, ProgressResult.ErrorStatus.Failure);
            }

            return result;
        }

        /// <summary>
        /// Filters out groups marked NotPersistent or Root once. On every call it then pairs each
        /// cached group with the list its C() returns, keyed by group.
        /// </summary>
        private Dictionary<IItemGroupCollection, System.Collections.IList> GetPersistentGroups(ItemManager manager) {
            lock (this.groupCacheSyncRoot) {
                if (null == this.cachedPersistentGroups) {
                    this.cachedPersistentGroups =
                            manager.Groups.Where(
                                    collection => (ItemManager.PersistenceType.NotPersistent != collection.PersistenceType) &&
                                                  (ItemManager.PersistenceType.Root != collection.PersistenceType)
                            ).ToList().AsReadOnly();
                }

                var table = new Dictionary<IItemGroupCollection, System.Collections.IList>(this.cachedPersistentGroups.Count);

                for (var i = 0; i < this.cachedPersistentGroups.Count; ++i) {
                    var group = this.cachedPersistentGroups[i];
                    var items = group.C();

                    table.Add(group, items);
                }

                return table;
            }
        }

        /// <summary>
        /// Backs up under a key that cycles over 14 slots: target is the weekday (Sunday 0 to
        /// Saturday 6) plus 7 in odd weeks. A Wednesday in week 15 gives 3 + 7 = 10 and in week 16
        /// gives 3, so the same key normally returns two weeks later.
        /// </summary>
        public void CleanJunk(ProgressSource source) {
            var time = DateTime.UtcNow;
            var weekOfYear = DateTimeHelper.GetWeekOfYear(time);

            var target = (Int32) time.DayOfWeek + (weekOfYear % 2 * 7);

            var key = String.Format(Strings.C4750, target);

            lock (this.syncRoot) {
                this.GetHandler(source).Backup(this.progressList, key);
            }
        }

        /// <summary>
        /// Only records origin and destination in a RestoreJobState; nothing is read or written
        /// here.
        /// </summary>
        public RestoreJobState Prepare(ProgressSource targetOrigin, ProgressSource targetDestination) {
            var state = new RestoreJobState();

            state.A(targetOrigin);
            state.a(targetDestination);

            return state;
        }

        /// <summary>
        /// Reads a stored copy from the origin handler and, only if TryReveal succeeds, clears the
        /// destination handler before writing the copy there. A failed reveal returns an OK result
        /// with nothing changed.
        /// </summary>
        public ProgressResult Restore(ProgressSource targetOrigin, ProgressSource targetDestination, params String[] subfolders) {
            var result = new ProgressResult();

            lock (this.syncRoot) {
                try {
                    ProgressSerializationType serializationType;

                    Stream jsonOrProtobufStream;

                    var writeHandler = this.GetHandler(targetDestination);

                    if (this.GetHandler(targetOrigin).TryReveal(out jsonOrProtobufStream, out serializationType, subfolders)) {
                        writeHandler.Cleanup();

                        // The restored copy is stored with value 0 and the current preferences,
                        // through the destination handler only.
                        this.progressList.A(jsonOrProtobufStream, serializationType, 0L, null, this.GetPreferenceItems(), new IProgressIO[] { writeHandler });
                        this.settingManager.Save();
                    }
                } catch (Exception e) {
                    result.AddException(e, ProgressResult.ErrorStatus.Failure);
                }

                return result;
            }
        }

        /// <summary>
        /// Collects only the global settings whose value differs from their default.
        /// </summary>
        private IList<ProgressPreferenceItem> GetPreferenceItems() {
            // Index holds the Setting's int value and Load casts it back, so stored copies depend
            // on those enum values staying the same.
            var preferenceItems = new List<ProgressPreferenceItem>();

            foreach (Setting setting in this.settingManager.GetScopedSettings()) {
                Object value;

                if (this.settingManager.IsValueChanged(setting, out value)) {
                    preferenceItems.Add(new ProgressPreferenceItem((Int32) setting, value));
                }
            }

            return preferenceItems;
        }

        /// <summary>
        /// Clears the destination's stored progress under syncRoot, then resets global settings
        /// outside the lock.
        /// </summary>
        public void FlushProgress(ProgressSource destination) {
            lock (this.syncRoot) {
                var writeHandler = this.GetHandler(destination);

                writeHandler.Cleanup();
            }

            this.settingManager.ResetGlobalSettings();
        }

        /// <summary>
        /// Only ProtoBuf selects the protobuf serializer; any other type gets the JSON one.
        /// </summary>
        private static IProgressSerializer CreateSerializer(ProgressSerializationType serializationType) {
            switch (serializationType) {
                case ProgressSerializationType.ProtoBuf:
                    return new ProgressProtobufSerializer();
            }

            return new ProgressJsonSerializer();
        }

        /// <summary>
        /// Mirrors CreateSerializer, and Load calls it for each entity using that entity's
        /// serialization type.
        /// </summary>
        private static IProgressDeserializer CreateDeserializer(ProgressSerializationType serializationType) {
            switch (serializationType) {
                case ProgressSerializationType.ProtoBuf:
                    return new ProgressProtobufDeserializer();
            }

            return new ProgressJsonDeserializer();
        }

        static ProgressManager() {
            compressionLevel = Ionic.Zlib.CompressionLevel.None;
        }

        /// <summary>
        /// Lazy iterator: the zip is opened when enumeration starts and disposed when it ends. Each
        /// yielded stream reads from the open archive, so it is usable only until enumeration ends;
        /// the JSON deserializer reads each one fully with ReadToEnd.
        /// </summary>
        private IEnumerable<KeyValuePair<String, Stream>> ReadEntries(ProgressEntity entity) {
            Ionic.Zip.ZipFile zipFile = null;
            var zip = entity.GetStreamContent();

            var options = new Ionic.Zip.ReadOptions { Encoding = Encoding.GetEncoding(Strings.C1584) };

            using (zipFile = Ionic.Zip.ZipFile.Read(zip, options)) {
                zipFile.AlternateEncodingUsage = Ionic.Zip.ZipOption.AsNecessary;

                using (var enumerator = zipFile.GetEnumerator())
                    while (enumerator.MoveNext()) {
                        var zipEntry = enumerator.Current;

                        // Directory entries are skipped, and each file entry's name is passed on
                        // as the key.
                        if (zipEntry.IsDirectory)
                            continue;

                        Ionic.Crc.CrcCalculatorStream stream = zipEntry.OpenReader();

                        yield return new KeyValuePair<String, Stream>(zipEntry.FileName, stream);
                    }
            }
        }
    }
    /// <summary>
    /// Metadata for one stored copy; the Property attributes give the short JSON names and mark id
    /// and hash as required.
    /// </summary>
    public sealed class ProgressMeta : IComparable {
        [Property(PropertyName = "id", Required = Required.Always)]
        public Int64 Id;

        [Property(PropertyName = "hash", Required = Required.Always)]
        public String ContentHash;

        /// <summary>
        /// Backing int for SerializationType, stored under "t" while the enum property itself is
        /// ignored.
        /// </summary>
        [Property(PropertyName = "t", Required = Required.Default)]
        int internalType;

        [Property(Ignore = true)]
        public ProgressSerializationType SerializationType {
            get {
                return (ProgressSerializationType) this.internalType;
            }
            set {
                this.internalType = (int) value;
            }
        }

        [Property(PropertyName = "v", Required = Required.Default)]
        public Int64 Value;

        [Property(PropertyName = "k", Required = Required.Default)]
        public Int64 Ticks;

        [Property(PropertyName = "c", Required = Required.Default)]
        public Int32 VersionCode;

        public String PrivateOwner;
        public String PublicOwner;

        internal ProgressMeta() { }

        /// <summary>
        /// Clears only the hash, id and value; ticks, version code, serialization type and owners
        /// keep their values.
        /// </summary>
        internal ProgressMeta Reset() {
            this.ContentHash = String.Empty;
            this.Id = 0L;
            this.Value = 0L;

            return this;
        }

        public override string ToString() {
            var sb = new StringBuilder();

            sb.AppendFormat(Strings.C3152, this.ContentHash);
            sb.AppendFormat(Strings.C4579, this.Id);
            sb.AppendFormat(Strings.C845, this.SerializationType);
            sb.AppendFormat(Strings.C4856, this.Value);
            sb.AppendFormat(Strings.C3463, this.Ticks);

            return sb.ToString();
        }

        /// <summary>
        /// Orders by descending Id: Id 5 against Id 3 gives 1 * -1 = -1, so the higher Id sorts
        /// first. A null argument or one that isn't a ProgressMeta compares as equal.
        /// </summary>
        public Int32 CompareTo(Object obj) {
            var meta = obj as ProgressMeta;

            if (null != meta) {
                return this.Id.CompareTo(meta.Id) * -1;
            }

            return 0;
        }
    }
    /// <summary>
    /// Gathers the exceptions from one operation under a status that only rises, in the order OK
    /// &lt; Warnings &lt; Failure.
    /// </summary>
    public sealed class ProgressResult {
        readonly Stack<Exception> exceptions = new Stack<Exception>();
        ErrorStatus status;

        public ProgressResult() { }

        public ErrorStatus Status { get { return this.status; } }

        /// <summary>
        /// Returns a copy built from the stack's top-first enumeration, so its order is reversed:
        /// the copy's top is the earliest exception added.
        /// </summary>
        public Stack<Exception> Exceptions {
            get {
                lock (this.exceptions) {
                    return new Stack<Exception>(this.exceptions);
                }
            }
        }

        /// <summary>
        /// Never lowers the status: Escalate(Warnings) after Failure leaves Failure.
        /// </summary>
        internal void Escalate(ErrorStatus newStatus) {
            if (this.status < newStatus)
                this.status = newStatus;
        }

        /// <summary>
        /// Adding an exception also raises the status to at least the given level, which is
        /// Warnings by default.
        /// </summary>
        internal void AddException(Exception exception, ErrorStatus status = ErrorStatus.Warnings) {
            lock (this.exceptions) {
                this.exceptions.Push(exception);
            }

            if (this.status < status)
                this.status = status;
        }

        public enum ErrorStatus {
            OK = 0,
            Warnings = 127,
            Failure = 255
        }
    }
}
