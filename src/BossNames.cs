public static class BossNames
{
    /// <summary>
    /// The boss of the zero-based world; past the list the names start again.
    /// </summary>
    public static string GetNameForWorld(int world)
    {
        string[] names = Ellavio.GetGameSettings().bossNames;
        return names[world % names.Length];
    }
}
