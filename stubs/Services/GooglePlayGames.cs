// Stand-in for the Google Play Games plugin (sign-in service, plain, in-memory saved games): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = savedGames };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
                                          ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            /// <summary>
            /// Returns an empty update, and CommitUpdate ignores it; in the plugin an update can
            /// change the description, played time and cover image.
            /// </summary>
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
                                              ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                          Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public bool IsOpen { get; set; }
        public string Filename { get; set; }
    }

    /// <summary>The saves of the signed-in player's Play account, one byte array per file name.</summary>
    internal class SavedGameClient : ISavedGameClient
    {
        internal static readonly Dictionary<string, byte[]> Saves = new Dictionary<string, byte[]>();

        /// <summary>
        /// The data source and prefetch flag are ignored, and conflictCallback is never called, so
        /// no conflict is ever reported; the plugin calls it when the cloud and local saves differ.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
                                                     ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (!Saves.ContainsKey(filename))
                Saves[filename] = new byte[0];
            completedCallback(SavedGameRequestStatus.Success, new SavedGameMetadata { IsOpen = true, Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            SavedGameRequestStatus status = Check(metadata);
            completedCallback(status, status == SavedGameRequestStatus.Success ? (byte[])Saves[metadata.Filename].Clone() : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                                 Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = Check(metadata);
            if (status != SavedGameRequestStatus.Success)
            {
                callback(status, null);
                return;
            }
            Saves[metadata.Filename] = (byte[])updatedBinaryData.Clone();
            ((SavedGameMetadata)metadata).IsOpen = false;
            callback(status, new SavedGameMetadata { Filename = metadata.Filename });
        }

        static SavedGameRequestStatus Check(ISavedGameMetadata metadata)
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
                return SavedGameRequestStatus.AuthenticationError;
            if (metadata == null || !metadata.IsOpen)
                return SavedGameRequestStatus.BadInputError;
            return SavedGameRequestStatus.Success;
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static bool accountOnDevice;
        PlayGamesClientConfiguration configuration;
        bool authenticated;

        /// <summary>
        /// The flag is only stored, and nothing in this stub logs; in the plugin it turns on debug
        /// logging.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.configuration = configuration;
        }

        /// <summary>
        /// This only returns the instance; the plugin also sets it as Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        /// <summary>Saved games need the configuration to enable them, as in the plugin.</summary>
        public ISavedGameClient SavedGame
        {
            get { return configuration.EnableSavedGames ? new SavedGameClient() : null; }
        }

        /// <summary>
        /// No sign-in UI is shown, and the callback runs before the method returns; the plugin
        /// signs in asynchronously.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = accountOnDevice;
            callback(authenticated);
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        /// <summary>Puts a Play account on the device: the next Authenticate succeeds.</summary>
        public static void StandInSignIn()
        {
            accountOnDevice = true;
        }

        /// <summary>The bytes saved under this name in the Play account, or null when there is no such save.</summary>
        public static byte[] StandInSave(string name)
        {
            byte[] data;
            return SavedGameClient.Saves.TryGetValue(name, out data) ? data : null;
        }

        /// <summary>Stores bytes under this name in the Play account (null removes the save).</summary>
        public static void StandInSave(string name, byte[] data)
        {
            if (data == null)
                SavedGameClient.Saves.Remove(name);
            else
                SavedGameClient.Saves[name] = data;
        }

        internal static void StandInReset()
        {
            instance = null;
            accountOnDevice = false;
            DebugLogEnabled = false;
            SavedGameClient.Saves.Clear();
        }
    }
}
