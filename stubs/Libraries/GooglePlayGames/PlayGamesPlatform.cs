// Stand-in for the Google Play Games plugin (GooglePlayGames): it activates, but no player is signed in, so every
// saved-game request answers AuthenticationError and finds nothing.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration(bool savedGames) { EnableSavedGames = savedGames; }
        public bool EnableSavedGames { get; }

        public class Builder
        {
            private bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(savedGames);
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, BadInputError = -3, AuthenticationError = -4 }

    public interface ISavedGameMetadata { }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration) { Configuration = configuration; }

        /// <summary>
        /// Kept but read by nothing here; in the plugin it turns on its debug logging.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
        public PlayGamesClientConfiguration Configuration { get; }
        public ISavedGameClient SavedGame { get; } = new SignedOutSavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance = new PlayGamesPlatform(configuration);
        /// <summary>
        /// Only returns the instance; the plugin's Activate also makes it Unity's Social.Active
        /// platform.
        /// </summary>
        public static PlayGamesPlatform Activate() => Instance;

        private class SignedOutSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
                Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
                => completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, null);

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
                => completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, Array.Empty<byte>());

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
                => callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null);

            /// <summary>
            /// Deletes nothing; the plugin's Delete removes the saved game from the player's cloud
            /// saves.
            /// </summary>
            public void Delete(ISavedGameMetadata metadata) { }
        }
    }
}
