// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in succeeds only
// when StandIn.LocalPlayer names a player; achievements and their steps are kept in a file beside PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // The signed-in player; signed out again when StandIn.LocalPlayer no longer names them.
    public class LocalUser : ILocalUser
    {
        private string _name;

        public bool authenticated { get { return _name != null && _name == StandIn.LocalPlayer; } }
        public string userName { get { return authenticated ? _name : string.Empty; } }

        public string id
        {
            get
            {
                // The id is built by hashing the name, so the same name keeps the same id across
                // sign-ins; an engine platform gives its own player id.
                if (!authenticated) return string.Empty;
                uint hash = 2166136261;
                foreach (char c in _name) hash = (hash ^ c) * 16777619;
                return "g" + hash.ToString("D10");
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            _name = string.IsNullOrEmpty(StandIn.LocalPlayer) ? null : StandIn.LocalPlayer;
            Debug.Log(authenticated ? "Social: signed in as " + _name : "Social: sign-in failed, no local player");
            if (callback != null) callback(authenticated);
        }
    }

    // Achievement progress of the local player: a line "id steps unlocked" each, in StandIn.DataFolder.
    public class Local : ISocialPlatform
    {
        // Steps of the incremental achievements, as the store console defines them.
        public static readonly Dictionary<string, int> TotalSteps = new Dictionary<string, int>
        {
            { "YOUR_ACHIEVEMENT_ID_LOYAL_PLOTTER", 7 },
            { "YOUR_ACHIEVEMENT_ID_DENY_THY_FATE", 10 },
        };

        private readonly LocalUser _user = new LocalUser();

        public ILocalUser localUser { get { return _user; } }

        private static string filePath { get { return Path.Combine(StandIn.DataFolder, "achievements.txt"); } }

        protected static Dictionary<string, (int Steps, bool Unlocked)> LoadProgress()
        {
            var progress = new Dictionary<string, (int, bool)>();
            if (File.Exists(filePath))
                foreach (string[] f in File.ReadAllLines(filePath).Select(l => l.Split(' ')).Where(f => f.Length == 3))
                    progress[f[0]] = (int.Parse(f[1]), f[2] == "1");
            return progress;
        }

        protected void SetProgress(string argID, int argSteps, bool argUnlocked, Action<bool> argCallback)
        {
            if (!_user.authenticated)
            {
                if (argCallback != null) argCallback(false);
                return;
            }
            var progress = LoadProgress();
            progress[argID] = (argSteps, argUnlocked);
            Directory.CreateDirectory(StandIn.DataFolder);
            File.WriteAllLines(filePath, progress.Select(p => p.Key + " " + p.Value.Steps + " " + (p.Value.Unlocked ? 1 : 0)));
            Debug.Log("Achievement: " + argID + (argUnlocked ? " unlocked" : " " + argSteps + " steps"));
            if (argCallback != null) argCallback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            int total;
            int steps = TotalSteps.TryGetValue(achievementID, out total) ? (int)(total * Math.Min(progress, 100) / 100) : 0;
            LoadProgress().TryGetValue(achievementID, out var old);
            SetProgress(achievementID, Math.Max(steps, old.Steps), old.Unlocked || progress >= 100, callback);
        }

        public void ShowAchievementsUI()
        {
            // Writes each achievement's state to the log; the engine opens an achievements screen
            // instead.
            Debug.Log("Achievements: " + string.Join(", ", LoadProgress().Select(p => p.Key + (p.Value.Unlocked ? " unlocked" : " " + p.Value.Steps + " steps"))));
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
