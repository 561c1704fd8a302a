using KWCore.Utils;
using KWGameSettings.GameSettings;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's place in the levels of the settings: worlds of stages, the last stage of a world its boss.
/// World and Level are zero-based and persisted; past the list of worlds the worlds start again.
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    private const string KEY_WORLD = "level_world";
    private const string KEY_LEVEL = "level_stage";

    private float m_levelLoadedTime;

    public int World { get; private set; }
    public int Level { get; private set; }
    public int DisplayWorld { get { return World + 1; } }
    public bool IsLevelBoss { get { return Level == CurrentWorld().stages.Length - 1; } }

    /// <summary>
    /// Resets of the current stage; a new stage starts it again at 0.
    /// </summary>
    public int LevelSkipCount { get; set; }

    protected override void Awake()
    {
        base.Awake();
        World = Ellavio.GetInt(KEY_WORLD, 0, null);
        Level = Ellavio.GetInt(KEY_LEVEL, 0, null);
        GameplayEvents.GameStarted += GameplayEvents_GameStarted;
    }

    private void OnDestroy()
    {
        GameplayEvents.GameStarted -= GameplayEvents_GameStarted;
    }

    private void GameplayEvents_GameStarted()
    {
        LoadStage();
        if (IsLevelBoss)
        {
            GameplayEvents.SendBossLevelEvent();
        }
    }

    /// <summary>
    /// Moves to the next stage; after a boss the world is done and the level complete screen shows.
    /// </summary>
    public void NextLevel()
    {
        if (IsLevelBoss)
        {
            SaveProgress(World + 1, 0);
            GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.LEVEL_COMPLETE_SCREEN, false);
            return;
        }

        SaveProgress(World, Level + 1);
        LoadStage();
        LevelSkipCount = 0;
        GameplayEvents.SendLevelTransitionFinished();
        if (IsLevelBoss)
        {
            GameplayEvents.SendBossLevelEvent();
        }
    }

    public void SkipLevel()
    {
        NextLevel();
    }

    public void ResetCurrentLevel()
    {
        LoadStage();
        GameplayEvents.SendResetLevelEvent();
    }

    /// <summary>
    /// Loads the first stage of the current world.
    /// </summary>
    public void LoadNewWorld()
    {
        SaveProgress(World, 0);
        LoadStage();
    }

    public string GetCurrentSceneName()
    {
        return CurrentStage().sceneName;
    }

    public string GetLevelClientID()
    {
        return CurrentStage().clientID;
    }

    public int CountLevelEnemies()
    {
        return CurrentStage().enemies;
    }

    public int CountLevelPlayers()
    {
        return CurrentStage().players;
    }

    /// <summary>
    /// Seconds since the current stage was loaded.
    /// </summary>
    public float TimeSinceLevelLoaded()
    {
        return Time.time - m_levelLoadedTime;
    }

    private GameSettings.World CurrentWorld()
    {
        GameSettings.World[] worlds = Ellavio.GetGameSettings().worlds;
        return worlds[World % worlds.Length];
    }

    private GameSettings.Stage CurrentStage()
    {
        return CurrentWorld().stages[Level];
    }

    private void LoadStage()
    {
        SceneManager.LoadScene(GetCurrentSceneName());
        m_levelLoadedTime = Time.time;
    }

    private void SaveProgress(int world, int level)
    {
        World = world;
        Level = level;
        Ellavio.SetInt(KEY_WORLD, world, null);
        Ellavio.SetInt(KEY_LEVEL, level, null);
    }
}
