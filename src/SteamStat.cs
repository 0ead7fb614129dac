/// <summary>
/// Names the tracked stats; each name, as text, is the key StoreStats sends to Steam.
/// </summary>
public enum SteamStat
{
    stat_points_total,
    stat_max_points_in_game
}
