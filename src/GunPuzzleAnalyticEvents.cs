/// <summary>
/// String constants holding analytics event names, for use by analytics calls.
/// </summary>
public static class GunPuzzleAnalyticEvents
{
    public const string SKIP_LEVEL = "skip_level";
    public const string GAME_OVER_STATS = "game_over_stats";
}
