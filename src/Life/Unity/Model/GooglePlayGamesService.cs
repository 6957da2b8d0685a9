/*
 * Backs the cloud-storage interface with the Google Play Games saved-games API, keeping the
 * player's save in a single slot-0 file and also reporting achievement progress. The constructor
 * configures and initializes the shared PlayGamesPlatform instance, so it must run before any
 * other member touches PlayGamesPlatform.Instance. SignIn authenticates and, when the account has
 * no saved games yet, copies data from the older cloud-state slot 0 into the saved-game file,
 * storing the outcome in the SettingManager. Upload and Download each open the file with manual
 * conflict resolution and pass the rest of the work to a per-call listener, which raises
 * UploadComplete or DownloadComplete and clears the matching in-progress flag when the operation
 * ends.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Life.Model;

namespace Life.Unity.Model
{
    public sealed class GooglePlayGamesService : ICloudStorageImplementor
    {
        private readonly SettingManager settingManager;
        /// <summary>
        /// The two volatile flags limit Upload and Download to one pending operation each: a call
        /// made while its own kind is still pending returns at once, with no request and no
        /// completion event for that call.
        /// </summary>
        private volatile bool uploadInProgress;
        private volatile bool downloadInProgress;
        /// <summary>
        /// Holds the metadata from the most recent open callback that returned any, whether or not
        /// that open succeeded.
        /// </summary>
        private ISavedGameMetadata SavedGameMetadata;
        public event EventHandler UploadComplete;
        public event EventHandler DownloadComplete;

        /// <summary>
        /// d and e are optional handlers attached to UploadComplete and DownloadComplete. The
        /// configuration enables both the deprecated cloud-save API, used by SignIn's migration
        /// through LoadState, and the saved-games API, used by Upload and Download.
        /// </summary>
        public GooglePlayGamesService(SettingManager m, EventHandler d = null, EventHandler e = null)
        {
            PlayGamesClientConfiguration l = new PlayGamesClientConfiguration.Builder().EnableDeprecatedCloudSave().EnableSavedGames().Build();
            if (null != d)
            {
                this.UploadComplete += d;
            }
            if (null != e)
            {
                this.DownloadComplete += e;
            }
            // InitializeInstance must come before any use of PlayGamesPlatform.Instance in this
            // class, including SavedGameClient.
            PlayGamesPlatform.InitializeInstance(l);
            this.settingManager = m;
        }

        /// <summary>
        /// Resolved on every access rather than cached, so it always reflects the platform's
        /// current saved-game client.
        /// </summary>
        private ISavedGameClient SavedGameClient
        {
            get
            {
                return PlayGamesPlatform.Instance.SavedGame;
            }
        }

        /// <summary>
        /// callback receives true only when authentication succeeded and any needed migration
        /// finished. The same value is stored as GoogleCloudLoggedIn before callback runs. Sign-in
        /// counts as failed if listing saved games fails, even after authentication succeeded.
        /// </summary>
        public void SignIn(bool silent, Action<bool> callback)
        {
            // l is the single exit for every branch below, so the stored setting and the value
            // given to callback always agree.
            Action<bool> l = success =>
            {
                this.settingManager.Set(Setting.GoogleCloudLoggedIn, success);
                callback(success);
            };
            Action<bool> target = delegate (bool success)
            {
                if (success)
                {
                    // Listing saved games decides whether migration is needed: an empty list means
                    // no saved-game file exists yet.
                    this.SavedGameClient.FetchAllSavedGames(DataSource.ReadCacheOrNetwork, delegate (SavedGameRequestStatus status, List<ISavedGameMetadata> idSavedGames)
                    {
                        if (status != SavedGameRequestStatus.Success)
                        {
                            l(false);
                        }
                        else
                        {
                            // Example: a player with legacy cloud-state data in slot 0 and no
                            // saved games gets that data written into the slot-0 saved-game file.
                            // A player who already has any saved game skips this step and is
                            // reported as signed in.
                            if (idSavedGames.Count == 0)
                            {
                                Action<CloudDownloadEventArgs> loadCallback = delegate (CloudDownloadEventArgs args)
                                {
                                    // Only a successful load with at least one byte is copied. A
                                    // missing or empty legacy state still counts as a successful
                                    // sign-in, because success is true on this path.
                                    if (args.Success && (null != args.Bytes && 0 < args.Bytes.Length))
                                    {
                                        string filename = this.GetSaveGameFilename(0);
                                        // UseOriginal settles any open conflict automatically, and
                                        // the legacy bytes are then written over the opened file
                                        // by CommitUpdate.
                                        this.SavedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseOriginal, delegate (SavedGameRequestStatus ss, ISavedGameMetadata savedGameMetadata)
                                        {
                                            if (ss == SavedGameRequestStatus.Success)
                                            {
                                                // The description is a fixed prefix followed by the
                                                // current local time, built the same way as on a
                                                // regular upload.
                                                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().WithUpdatedDescription(za.bhw.yc() + DateTime.Now).Build();
                                                PlayGamesPlatform.Instance.SavedGame.CommitUpdate(savedGameMetadata, update, args.Bytes, delegate (SavedGameRequestStatus mss, ISavedGameMetadata mr)
                                                {
                                                    // Sign-in success on this path depends on the
                                                    // commit, so a failed write reports false.
                                                    l(mss == SavedGameRequestStatus.Success);
                                                });
                                            }
                                            else
                                            {
                                                l(false);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        l(success);
                                    }
                                };
                                OnCloudsStateLoadedListener listener = new OnCloudsStateLoadedListener(loadCallback);
                                PlayGamesPlatform.Instance.LoadState(0, listener);
                            }
                            else
                            {
                                l(success);
                            }
                        }
                    });
                }
                else
                {
                    l(success);
                }
            };
            // silent is passed straight to Authenticate; the whole flow above runs inside its
            // completion callback.
            PlayGamesPlatform.Instance.Authenticate(target, silent);
        }

        public void SignOut()
        {
            // The stored flag is cleared before the platform sign-out, so LoggedIn reads false
            // right away.
            this.settingManager.Set(Setting.GoogleCloudLoggedIn, false);
            PlayGamesPlatform.Instance.SignOut();
        }

        /// <summary>
        /// LoggedIn reads the last stored sign-in outcome, whereas SignedIn asks the platform
        /// whether it is authenticated now; this class does not keep the two in step.
        /// </summary>
        public bool LoggedIn
        {
            get
            {
                return (bool) this.settingManager.Get(Setting.GoogleCloudLoggedIn);
            }
        }

        public bool Online
        {
            get
            {
                return true;
            }
        }

        public bool SignedIn
        {
            get
            {
                return PlayGamesPlatform.Instance.IsAuthenticated();
            }
        }

        public bool Enabled
        {
            get
            {
                return (bool) this.settingManager.Get(Setting.GoogleCloudToggle);
            }
        }

        public string Id
        {
            get
            {
                return PlayGamesPlatform.Instance.GetUserId();
            }
        }

        /// <summary>
        /// Setting an identifier also turns GoogleCloudToggle on, so Enabled becomes true. The
        /// getter returns null when the stored value is not a string.
        /// </summary>
        public string Identifier
        {
            get
            {
                return this.settingManager.Get(Setting.GoogleCloudIdentifier) as string;
            }
            set
            {
                this.settingManager.Set(Setting.GoogleCloudToggle, true);
                this.settingManager.Set(Setting.GoogleCloudIdentifier, value);
            }
        }

        /// <summary>
        /// state is ignored here; sender is what gets echoed back in the event args. When the
        /// server holds a conflicting version, callback receives (local data, server data) and
        /// picks the winner.
        /// </summary>
        public void Upload(string state, byte[] bytes, object sender, Func<byte[], byte[], byte[]> callback)
        {
            // Every upload and download uses slot 0. The slot also feeds GetSaveGameFilename and
            // the filename check in the listener.
            int DEFAULT_SLOT = 0;
            if (!this.uploadInProgress)
            {
                this.uploadInProgress = true;
                // The listener keeps the local bytes and the conflict callback until the open
                // finishes.
                OnSavedGameStateLoadedListener listener = new OnSavedGameStateLoadedListener(DEFAULT_SLOT, this, sender, callback, bytes);
                string filename = this.GetSaveGameFilename(DEFAULT_SLOT);
                // The true argument asks the client to prefetch conflicting data, so
                // OnSaveGameFileConflict receives both byte arrays. Opening may be served from the
                // cache or the network.
                this.SavedGameClient.OpenWithManualConflictResolution(filename, DataSource.ReadCacheOrNetwork, true, listener.OnSaveGameFileConflict, listener.OnSaveGameFileOpened);
            }
        }

        /// <summary>
        /// sender is echoed back as the State of the DownloadComplete args. A call made while a
        /// download is pending is dropped.
        /// </summary>
        public void Download(string state, object sender)
        {
            int DEFAULT_SLOT = 0;
            if (!this.downloadInProgress)
            {
                this.downloadInProgress = true;
                OnSavedGameStateLoadedListener listener = new OnSavedGameStateLoadedListener(DEFAULT_SLOT, this, sender);
                string filename = this.GetSaveGameFilename(DEFAULT_SLOT);
                // ReadNetworkOnly skips the local cache, unlike Upload's ReadCacheOrNetwork, so
                // the data read comes from the server.
                this.SavedGameClient.OpenWithManualConflictResolution(filename, DataSource.ReadNetworkOnly, true, listener.OnSaveGameFileConflict, listener.OnSaveGameFileRead);
            }
        }

        /// <summary>
        /// The format string takes the slot number as its only argument, so each slot maps to one
        /// file name. Both listener callbacks compare the opened file against this name.
        /// </summary>
        private string GetSaveGameFilename(int slot)
        {
            return string.Format(za.bhw.UZ(), slot);
        }

        /// <summary>
        /// Adapts the legacy cloud-state listener interface to a single callback used by SignIn's
        /// migration. Success requires both a successful load and non-null bytes, and the callback
        /// runs in either case.
        /// </summary>
        private sealed class OnCloudsStateLoadedListener : OnStateLoadedListener
        {
            private readonly Action<CloudDownloadEventArgs> callback;

            public OnCloudsStateLoadedListener(Action<CloudDownloadEventArgs> callback)
            {
                this.callback = callback;
            }

            public void OnStateLoaded(bool loadSuccess, int stateKey, byte[] bytes)
            {
                CloudDownloadEventArgs args = new CloudDownloadEventArgs
                {
                    Success = loadSuccess && (null != bytes),
                    State = null,
                    Bytes = bytes
                };
                if (loadSuccess)
                {
                    this.callback(args);
                }
                else
                {
                    this.callback(args);
                }
            }

            public byte[] OnStateConflict(int stateKey, byte[] localData, byte[] serverData)
            {
                // On a legacy state conflict the server copy is kept.
                return serverData;
            }

            public void OnStateSaved(bool success, int stateKey)
            {
            }
        }

        /// <summary>
        /// One instance is made for each Upload or Download call. It carries the slot, the owning
        /// service, the caller's sender object and, for uploads, the local bytes and conflict
        /// callback. On download instances those last two are null.
        /// </summary>
        private sealed class OnSavedGameStateLoadedListener
        {
            private readonly GooglePlayGamesService parentHandler;
            private readonly int parentSlot;
            private readonly object state;
            private readonly Func<byte[], byte[], byte[]> conflictCallback;
            private readonly byte[] bytes;

            public OnSavedGameStateLoadedListener(int parentSlot, GooglePlayGamesService parentHandler, object state) : this(parentSlot, parentHandler, state, null, null)
            {
            }

            public OnSavedGameStateLoadedListener(int parentSlot, GooglePlayGamesService parentHandler, object state, Func<byte[], byte[], byte[]> conflictCallback, byte[] bytes)
            {
                this.state = state;
                this.parentSlot = parentSlot;
                this.parentHandler = parentHandler;
                this.conflictCallback = conflictCallback;
                this.bytes = bytes;
            }

            /// <summary>
            /// Runs when the open for a download ends. The file is read only when the open
            /// succeeded, the file is open and its name matches the slot's file. Otherwise
            /// DownloadComplete is raised with only State set, and the flag is cleared.
            /// </summary>
            public void OnSaveGameFileRead(SavedGameRequestStatus status, ISavedGameMetadata metadata)
            {
                if ((null != metadata))
                {
                    this.parentHandler.SavedGameMetadata = metadata;
                    bool opened = status == SavedGameRequestStatus.Success;
                    if (opened && (metadata.IsOpen) && metadata.Filename == parentHandler.GetSaveGameFilename(parentSlot))
                    {
                        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(metadata, DownloadOpenState);
                        // Returning here leaves downloadInProgress set until DownloadOpenState
                        // runs.
                        return;
                    }
                }
                EventHandler handler = parentHandler.DownloadComplete;
                if (null != handler)
                {
                    handler(parentHandler, new CloudDownloadEventArgs { State = state });
                }
                parentHandler.downloadInProgress = false;
            }

            /// <summary>
            /// Success requires a successful read and at least one byte, so an empty save reaches
            /// the handler as a failure. The finally block clears the flag even when no handler is
            /// attached or the handler throws.
            /// </summary>
            private void DownloadOpenState(SavedGameRequestStatus status, byte[] bytes)
            {
                try
                {
                    CloudDownloadEventArgs args = new CloudDownloadEventArgs
                    {
                        Success = status == SavedGameRequestStatus.Success && null != bytes && 0 < bytes.Length,
                        State = state,
                        Bytes = bytes
                    };
                    if (null == parentHandler.DownloadComplete)
                    {
                        return;
                    }
                    parentHandler.DownloadComplete(parentHandler, args);
                }
                finally
                {
                    parentHandler.downloadInProgress = false;
                }
            }

            /// <summary>
            /// Runs when the open for an upload ends. The caller's bytes are written only when the
            /// open succeeded on the expected, open file. Otherwise UploadComplete is raised with
            /// only State set.
            /// </summary>
            public void OnSaveGameFileOpened(SavedGameRequestStatus status, ISavedGameMetadata metadata)
            {
                if ((null != metadata))
                {
                    this.parentHandler.SavedGameMetadata = metadata;
                    bool opened = status == SavedGameRequestStatus.Success;
                    if (opened && (metadata.IsOpen) && metadata.Filename == parentHandler.GetSaveGameFilename(parentSlot))
                    {
                        SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().WithUpdatedDescription(za.bhw.yc() + DateTime.Now).Build();
                        // uploadInProgress stays set until UploadClosedState runs.
                        PlayGamesPlatform.Instance.SavedGame.CommitUpdate(metadata, update, bytes, UploadClosedState);
                        return;
                    }
                }
                EventHandler handler = parentHandler.UploadComplete;
                if (null != handler)
                {
                    handler(parentHandler, new CloudUploadEventArgs { State = state });
                }
                parentHandler.uploadInProgress = false;
            }

            /// <summary>
            /// Raises UploadComplete with Success taken from the commit status. The finally block
            /// clears uploadInProgress on every path, including the early return when no handler is
            /// attached.
            /// </summary>
            private void UploadClosedState(SavedGameRequestStatus status, ISavedGameMetadata result)
            {
                try
                {
                    bool success = status == SavedGameRequestStatus.Success;
                    if (null == parentHandler.UploadComplete)
                    {
                        return;
                    }
                    CloudUploadEventArgs args = new CloudUploadEventArgs { Success = success, State = state };
                    if (success && null != result && result.Filename == parentHandler.GetSaveGameFilename(parentSlot))
                    {
                        parentHandler.UploadComplete(parentHandler, args);
                    }
                    else
                    {
                        parentHandler.UploadComplete(parentHandler, args);
                    }
                }
                finally
                {
                    parentHandler.uploadInProgress = false;
                }
            }

            /// <summary>
            /// Called when two copies of the file differ. The callback gets (unmerged, original)
            /// data and should return one of those two arrays itself: the winner is chosen by
            /// reference, so any other array, even one with equal content, selects unmerged. The
            /// returned bytes are not passed to the resolver. Without a callback, as on every
            /// download, original wins.
            /// </summary>
            public void OnSaveGameFileConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
            {
                ISavedGameMetadata winner;
                if ((null != conflictCallback))
                {
                    byte[] reconciledData = conflictCallback(unmergedData, originalData);
                    winner = ReferenceEquals(reconciledData, originalData) ? original : unmerged;
                }
                else
                {
                    winner = original;
                }
                resolver.ChooseMetadata(winner);
            }
        }

        public void Unlock(string id, Action<bool> callback)
        {
            // Unlock reports 100 percent progress and Reveal reports 0, using ReportProgress to
            // unlock or reveal a standard achievement.
            PlayGamesPlatform.Instance.ReportProgress(id, 100d, callback);
        }

        public void Reveal(string id, Action<bool> callback)
        {
            PlayGamesPlatform.Instance.ReportProgress(id, 0d, callback);
        }

        public void IncrementAchievement(string achievement, int steps, Action<bool> callback)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(achievement, steps, callback);
        }

        public void ShowStandardAchievement()
        {
            // The null callback means no notice is given when the achievements screen closes.
            PlayGamesPlatform.Instance.ShowAchievementsUI(null);
        }
    }
}
