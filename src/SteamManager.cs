/// <summary>
/// Gives the game's one StatsAndAchievements, made on first use.
/// </summary>
public class SteamManager
{
    private static StatsAndAchievements s_StatsAndAchievements = null;

    public static StatsAndAchievements StatsAndAchievements
    {
        get
        {
            if (s_StatsAndAchievements == null)
                s_StatsAndAchievements = new StatsAndAchievements();

            return s_StatsAndAchievements;
        }
    }
}
