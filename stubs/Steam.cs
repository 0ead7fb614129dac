// Stand-in for Steam's user stats, the sign-in and achievements service, which is not rebuilt: it
// keeps in memory what the game hands over, and StoreStats keeps that as stored.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();
        public static readonly Dictionary<string, int> storedStats = new Dictionary<string, int>();
        public static readonly HashSet<string> storedAchievements = new HashSet<string>();

        public static void SetStat(string name, int data) { stats[name] = data; }
        public static void SetAchievement(string name) { achievements.Add(name); }

        public static bool StoreStats()
        {
            foreach (KeyValuePair<string, int> stat in stats)
                storedStats[stat.Key] = stat.Value;
            storedAchievements.UnionWith(achievements);
            return true;
        }
    }
}
