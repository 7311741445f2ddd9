// Stand-in for Google Play Games (GooglePlayGames): sign-in of the account the host set,
// achievements and leaderboards recorded by id, and saved games kept in memory by file name. It
// prints what the player would see: an achievement unlocked, a score posted, the leaderboards
// screen, signing out.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName { get; internal set; } = string.Empty;

        /// <summary>Signs in the device's account; fails when the host set none.</summary>
        public void Authenticate(Action<bool> callback)
        {
            // Sign-in succeeds at once in this stub, when the host has set an account name. Play
            // Games instead signs in through its service and calls back when that finishes.
            authenticated = !string.IsNullOrEmpty(PlayGamesPlatform.deviceAccount);
            userName = authenticated ? PlayGamesPlatform.deviceAccount : string.Empty;
            callback(authenticated);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The account signed in on the device, set by the host; empty when there is none.</summary>
        public static string deviceAccount = string.Empty;
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        /// <summary>The last value reported for each achievement or leaderboard id, when signed in.</summary>
        public readonly Dictionary<string, double> reported = new Dictionary<string, double>();
        public int leaderboardShown;
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public ILocalUser localUser { get { return user; } }
        public ISavedGameClient SavedGame { get; } = new SavedGameClient();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        internal static void Reset() { Instance = new PlayGamesPlatform(); deviceAccount = string.Empty; }

        public void SignOut() { user.authenticated = false; user.userName = string.Empty; Debug.Log("[Play Games] signed out"); }

        /// <summary>The player sees an achievement unlock once, when its progress first reaches 100.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reported.TryGetValue(achievementID, out double before);
            if (user.authenticated && progress >= 100 && before < 100) Debug.Log("[Play Games] achievement unlocked: " + achievementID);
            Report(achievementID, progress, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated) Debug.Log("[Play Games] score " + score + " posted to " + board);
            Report(board, score, callback);
        }

        public void ShowLeaderboardUI() { leaderboardShown++; Debug.Log("[Play Games] the leaderboards screen opens"); }

        void Report(string id, double value, Action<bool> callback)
        {
            if (user.authenticated) reported[id] = value;
            callback(user.authenticated);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>Only so that the game's `using GooglePlayGames.BasicApi.Multiplayer;` compiles; nothing reads it.</summary>
    public enum MatchStatus { Unknown }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3 }
    public enum ConflictResolutionStrategy { UseOriginal }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public string description;

        public class Builder
        {
            string description;
            public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { description = description }; }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }

    class SavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; } = string.Empty;
            public byte[] data;
        }

        readonly Dictionary<string, Metadata> files = new Dictionary<string, Metadata>();

        bool SignedIn { get { return PlayGamesPlatform.Instance.localUser.authenticated; } }
        SavedGameRequestStatus Status { get { return SignedIn ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError; } }

        /// <summary>
        /// The data source and the conflict strategy are ignored in this stub, which keeps one
        /// in-memory copy per file name. Play Games reads through its cache or the network and
        /// resolves conflicting copies.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (SignedIn && !files.ContainsKey(filename)) files[filename] = new Metadata { Filename = filename };
            callback(Status, SignedIn ? files[filename] : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Metadata file = (Metadata)metadata;
            if (SignedIn)
            {
                file.data = updatedBinaryData;
                if (updateForMetadata.description != null) file.Description = updateForMetadata.description;
            }
            callback(Status, file);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            completedCallback(Status, SignedIn ? ((Metadata)metadata).data : null);
        }
    }
}
