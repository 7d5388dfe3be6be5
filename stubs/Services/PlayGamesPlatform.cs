// Stand-in for the Google Play Games plugin: the engine's Social stand-in, with incremental achievements.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsIncremental;
        public bool IsUnlocked;
        public int CurrentSteps;
        public int TotalSteps;
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated() { return localUser.authenticated; }

        public string GetUserId() { return localUser.id; }

        public string GetUserDisplayName() { return localUser.userName; }

        // The email is given only with a scope that the game does not ask for.
        public string GetUserEmail() { return string.Empty; }

        public Achievement GetAchievement(string achievementId)
        {
            LoadProgress().TryGetValue(achievementId, out var progress);
            int total;
            bool incremental = TotalSteps.TryGetValue(achievementId, out total);
            return new Achievement { IsIncremental = incremental, IsUnlocked = progress.Unlocked, CurrentSteps = progress.Steps, TotalSteps = total };
        }

        /// <summary>
        /// Steps go through SetProgress into the local achievements file rather than to Play Games
        /// servers, and a signed-out player or non-incremental id gets false.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Achievement achievement = GetAchievement(achievementID);
            if (!achievement.IsIncremental || steps < 0)
            {
                if (callback != null) callback(false);
                return;
            }
            int current = Math.Min(achievement.CurrentSteps + steps, achievement.TotalSteps);
            SetProgress(achievementID, current, achievement.IsUnlocked || current >= achievement.TotalSteps, callback);
        }
    }
}
