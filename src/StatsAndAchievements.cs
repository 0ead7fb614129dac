/*
 * Tracks achievement flags and integer stats in memory, then pushes them to Steam's user stats in
 * one store. The constructor makes a record for each value of both enums, skipping ACH_NONE. Stat
 * lookups therefore find a record for every SteamStat, while achievement lookups go through
 * TryGetValue. AddStat and SetStat change only memory unless store is true. StoreStats then sends
 * every stat and each achieved flag under its enum name as text, and commits them.
 */
using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Keeps a record of every achievement but ACH_NONE and of every stat, and hands them to Steam when
/// stored. Unlocking ACH_NONE does nothing, and looking it up gives null.
/// </summary>
public class StatsAndAchievements
{
    public class Achievement_t
    {
        public bool m_bAchieved;
    }

    public class Stat_t
    {
        public int m_value;
    }

    private Dictionary<SteamAchievement, Achievement_t> achievements = new Dictionary<SteamAchievement, Achievement_t>();
    private Dictionary<SteamStat, Stat_t> stats = new Dictionary<SteamStat, Stat_t>();

    public StatsAndAchievements()
    {
        foreach (SteamAchievement achievement in Enum.GetValues(typeof(SteamAchievement)))
        {
            if (achievement != SteamAchievement.ACH_NONE)
                achievements[achievement] = new Achievement_t();
        }

        foreach (SteamStat stat in Enum.GetValues(typeof(SteamStat)))
            stats[stat] = new Stat_t();
    }

    public void UnlockAchievement(SteamAchievement achievement)
    {
        Achievement_t record = GetAchievement(achievement);
        if (record != null)
            record.m_bAchieved = true;
    }

    public Achievement_t GetAchievement(SteamAchievement achievement)
    {
        Achievement_t record;
        achievements.TryGetValue(achievement, out record);
        return record;
    }

    public Stat_t GetStat(SteamStat stat)
    {
        return stats[stat];
    }

    public void AddStat(SteamStat stat, int value, bool store)
    {
        // Adds to the value held now: a stat at 40 with value 10 becomes 50.
        SetStat(stat, stats[stat].m_value + value, store);
    }

    public void SetStat(SteamStat stat, int value, bool store)
    {
        stats[stat].m_value = value;

        if (store)
            StoreStats();
    }

    public void StoreStats()
    {
        foreach (KeyValuePair<SteamStat, Stat_t> stat in stats)
            SteamUserStats.SetStat(stat.Key.ToString(), stat.Value.m_value);

        foreach (KeyValuePair<SteamAchievement, Achievement_t> achievement in achievements)
        {
            // A flag still false is not sent, and this class only ever sets flags to true.
            if (achievement.Value.m_bAchieved)
                SteamUserStats.SetAchievement(achievement.Key.ToString());
        }

        SteamUserStats.StoreStats();
    }
}
