// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): Social
// hands every call to Social.Active. Until something activates a platform, Active is Local, a
// platform on this machine that signs in as the local user, records reported achievements and
// scores, and prints each report and each "shown" list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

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
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>
    /// A platform kept in memory on this machine; it is also its own local user. Reports need a
    /// signed-in user; otherwise they are refused (callback false) and nothing is recorded.
    /// </summary>
    public class Local : ISocialPlatform, ILocalUser
    {
        readonly string tag;
        protected bool signedIn;
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public Local() : this("[Social]") { }

        protected Local(string tag) { this.tag = tag; }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }
        public string userName { get { return Environment.UserName; } }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Debug.Log(tag + " signed in as local player " + userName);
            if (callback != null) callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Refused("achievement " + achievementID, callback)) return;
            double old;
            achievements.TryGetValue(achievementID, out old);
            achievements[achievementID] = Math.Max(old, progress);
            Debug.Log(tag + " achievement " + achievementID + " " + progress + "%");
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Refused("score " + score + " on " + board, callback)) return;
            long old;
            scores[board] = scores.TryGetValue(board, out old) ? Math.Max(old, score) : score;
            Debug.Log(tag + " score " + score + " on " + board);
            if (callback != null) callback(true);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(tag + " achievements: " + (achievements.Count == 0 ? "none"
                : string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%"))));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(tag + " leaderboard: " + (scores.Count == 0 ? "none"
                : string.Join(", ", scores.Select(s => s.Key + " " + s.Value))));
        }

        bool Refused(string what, Action<bool> callback)
        {
            if (signedIn) return false;
            Debug.Log(tag + " not signed in: " + what + " not reported");
            if (callback != null) callback(false);
            return true;
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Placeholder: the game only imports this namespace (Game Center is iOS; the build is Android).</summary>
    public class GameCenterPlatform { }
}
