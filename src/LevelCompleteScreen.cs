using KWCore;
using KWCore.UI;
using KWCore.Utils;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows the boss just beaten and the next one, then moves on to the next world.
/// </summary>
public class LevelCompleteScreen : KWCore.UI.Screen
{
    // Public Serialized Editor Variables
    [SerializeField] private MugShot m_mugShot = null;
    [SerializeField] private MugShot m_mugShotNext = null;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Ensure we are no longer in game
        GameManager.Instance.GameState = GameStates.STATE_MENU;

        // Worlds are zero-based: the beaten boss is World - 1 and the next is World, shown as
        // level World + 1 by MugShot.
        int currentLevel = LevelManager.Instance.World;

        // Display previous boss image
        m_mugShot.TakePhoto(currentLevel - 1);

        // Display next boss image
        m_mugShotNext.TakePhoto(currentLevel);
    }

    /// <summary>
    /// Resets the game.
    /// </summary>
    public void ResetGame()
    {
        int gems = GemManager.Instance.gems;
        // The start screen and the new world wait until the unlock step calls back.
        ProjectCosmetics.Instance.TryGetNextUnlock(gems, AfterUnlockingGems);
    }

    private static void AfterUnlockingGems()
    {
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN, false);

        LevelManager.Instance.LoadNewWorld();
        
    }

    public void CrossSound()
    {
    }


}
