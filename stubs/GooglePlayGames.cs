// Stand-in for Google Play Games, the sign-in service, which is not rebuilt here: the local
// player signs in at once, and each achievement's progress is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance;

        public Dictionary<string, double> achievements = new Dictionary<string, double>();

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        // Makes a new platform, not signed in, Social's platform.
        public static PlayGamesPlatform Activate()
        {
            Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            Debug.Log("achievement " + achievementID + ": " + progress + "%");
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("achievements: " + achievements.Count);
            foreach (KeyValuePair<string, double> achievement in achievements)
            {
                Debug.Log("  " + achievement.Key + ": " + achievement.Value + "%");
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("signed in to Play Games");
            callback(true);
        }
    }
}
