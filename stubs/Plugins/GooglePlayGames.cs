// Stands in for the Google Play Games plugin (sign-in, achievements, saved games). Answers signed out: every callback gets failure, nothing is stored.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>
        /// Ignores the configuration, whereas the plugin stores it and applies options such as
        /// saved games when the platform is activated.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public ISavedGameClient SavedGame { get; } = new SignedOutSavedGameClient();

        /// <summary>
        /// Calls back with false synchronously, before Authenticate returns; the plugin reports the
        /// result later, after the sign-in attempt finishes.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent) { callback(false); }
        public bool IsAuthenticated() { return false; }
        public string GetUserId() { return null; }
        public void SignOut() { }
        public void LoadState(int slot, OnStateLoadedListener listener) { listener.OnStateLoaded(false, slot, null); }
        public void ReportProgress(string achievementId, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback) { callback?.Invoke(false); }
        public void ShowAchievementsUI(Action<bool> callback) { }

        private sealed class SignedOutSavedGameClient : ISavedGameClient
        {
            public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback) { callback(SavedGameRequestStatus.AuthenticationError, new List<ISavedGameMetadata>()); }
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) { callback(SavedGameRequestStatus.AuthenticationError, null); }
            public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); }
            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); }
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) { callback(SavedGameRequestStatus.AuthenticationError, null); }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public interface OnStateLoadedListener
    {
        void OnStateLoaded(bool success, int slot, byte[] data);
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);
        void OnStateSaved(bool success, int slot);
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// These builder methods record nothing and Build returns a default configuration,
            /// whereas the plugin's builder keeps each enabled option in what Build produces.
            /// </summary>
            public Builder EnableSavedGames() { return this; }
            public Builder EnableDeprecatedCloudSave() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, AuthenticationError }

    public enum ConflictResolutionStrategy { UseOriginal }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public interface ISavedGameClient
    {
        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description) { return this; }
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }
}
