// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms).
// Before a platform is activated, a local one answers, whose user is not signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    class LocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
        public string userName { get { return string.Empty; } }
        /// <summary>
        /// Unity's built-in local platform signs its user in and calls back true; this one always
        /// answers false, so the user stays signed out.
        /// </summary>
        public void Authenticate(Action<bool> callback) { callback(false); }
    }

    class Local : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Only so that the game's `using UnityEngine.Rendering;` compiles; nothing reads it.</summary>
    public enum ShadowCastingMode { Off }
}
