using KWCore.UI;
using KWCore.Utils;
using UnityEngine;

/// <summary>
/// Shows the game's screens by id, and boots the game.
/// </summary>
public static class GameScreenManager
{
    public enum ScreenID
    {
        START_SCREEN,
        GAMEPLAY_SCREEN,
        LEVEL_COMPLETE_SCREEN
    }

    private static readonly string[] PREFAB_PATHS =
    {
        "Prefabs/Screens/StartScreen",
        "Prefabs/Screens/GameScreen",
        "Prefabs/Screens/LevelCompleteScreen"
    };

    /// <summary>
    /// The boot: the analytics object, then the start screen. Umbrella comes up on first use.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Boot()
    {
        new GameObject("Analytics").AddComponent<KWGameplay.Analytics>();
        ReplaceScreen(ScreenID.START_SCREEN, false);
    }

    public static void ReplaceScreen(ScreenID screenID, bool keepPrevious)
    {
        MonoSingleton<ScreenManager>.Instance.ReplaceScreen(PREFAB_PATHS[(int)screenID], keepPrevious);
    }
}
