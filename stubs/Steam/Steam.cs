// Stand-in for Steamworks.NET (SteamManager, Steamworks.SteamUserStats): records achievements, written for this project.
using System.Collections.Generic;

public static class SteamManager
{
    public static bool Initialized => true;
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        // Every achievement set, once each, in order; the ones after storedCount are not stored yet.
        internal static readonly List<string> achievements = new List<string>();
        private static int storedCount;

        public static bool SetAchievement(string pchName)
        {
            if (!achievements.Contains(pchName))
            {
                achievements.Add(pchName);
            }
            return true;
        }

        // Logs each achievement set since the last store.
        public static bool StoreStats()
        {
            for (; storedCount < achievements.Count; storedCount++)
            {
                UnityEngine.Engine.log("Steam achievement stored: " + achievements[storedCount]);
            }
            return true;
        }

        internal static void Reset()
        {
            achievements.Clear();
            storedCount = 0;
        }
    }
}
