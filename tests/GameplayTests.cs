/*
 * Drives the game through the base fixture's boot, frame and wait helpers, then checks what the
 * screens, texts, game states, log lines and saved preferences show at set points of simulated
 * time. Most tests boot from a saved world and stage and let time pass so that delayed screens
 * appear. They then fire gameplay events or call press handlers directly, and assert on objects
 * found by their name paths. Settings are changed either before Boot or after it, before the wait
 * or event whose screen the test checks. Listeners added here are cleared by the base constructor,
 * so they do not carry over into the next test.
 */
using KWCore.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : GameTest
{
    /// <summary>
    /// Reads layer 0 of the game screen's Animator, so call it only while a GameScreen exists; with
    /// none, Find returns null and GetComponent fails.
    /// </summary>
    private static bool Playing(string animation)
    {
        return Find<GameScreen>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(animation);
    }

    /// <summary>
    /// Boots on the first boss stage, wins it and waits for the level reward.
    /// </summary>
    private static void WinTheBossLevel()
    {
        // Stage 3 of world 0 is the boss stage here; the 0.2 s wait comes before the win, as in
        // the other tests that send one.
        Boot(level: 3);
        Wait(0.2f);
        GameplayEvents.SendLevelComplete();
        // After 1.1 s the tests expect the level reward panel, with its claim text and buttons, to
        // be up.
        Wait(1.1f);
    }

    [Fact]
    public void J1_StartScreen_ShowsTheLevelTheBossesAndTheStartButtonAfterATenthOfASecond()
    {
        // World 1 is shown as Level 2, and the right mugshot's label reads Level 3, one more than
        // the shown level.
        Boot(world: 1);
        Frame();
        Assert.Equal("Level 2", Text("StartScreen/m_levelNumber"));
        Assert.Equal("Big Tony", Text("StartScreen/m_mugshotLeft/m_text"));
        Assert.Equal("Mad Marla", Text("StartScreen/m_mugshotCenter/m_text"));
        Assert.Equal("The Baron", Text("StartScreen/m_mugshotRight/m_text"));
        Assert.Equal("Level 3", Text("StartScreen/m_mugshotRight/m_textLevel"));
        // On the first frame the start button is still hidden and only shows after another 0.1 s;
        // no GameScreen exists before the game is started.
        Assert.False(View("StartScreen/m_startButton").activeSelf);
        Wait(0.1f);
        Assert.True(View("StartScreen/m_startButton").activeSelf);
        Assert.Null(Find<GameScreen>());
    }

    [Fact]
    public void J2_StartPlaying_OfflineShowsInfoThenATouchStartsTheGame()
    {
        bool started = false;
        GameplayEvents.GameStarted += () => started = true;
        // Set before Boot, so the start screen opens offline; the test expects the info message,
        // hidden mugshots and no GameStarted event.
        Application.internetReachability = NetworkReachability.NotReachable;
        Boot();
        Frame();
        Assert.Equal("Please connect to the internet to play.", Text("PopUpInfo/m_message"));
        Assert.False(View("StartScreen/m_mugshotLeft").activeSelf);
        Assert.False(started);

        // Reachability is restored before the touch; the test expects that touch to raise
        // GameStarted, replace the start screen with the game screen and load scene Level1 for
        // world 0, stage 0.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Find<TouchArea>().OnPointerDown();
        Frame();
        Assert.True(started);
        Assert.NotNull(Find<GameScreen>());
        Assert.Null(Find<StartScreen>());
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J4_FirstTimeTutorial_PausesPlayUntilHidden()
    {
        // Nullable so that an event never raised (null) differs from one raised with false;
        // Assert.False fails on null.
        bool? hand = null;
        GameplayEvents.ShowFTUEHand += show => hand = show;
        Boot();
        Wait(0.2f);
        Assert.True(View("GameScreen/m_FTUE").activeSelf);
        Assert.Equal(GameStates.STATE_MENU, GameManager.Instance.GameState);
        Assert.False(hand);

        // Hiding the tutorial does not resume play on the next frame; the state stays menu for one
        // frame and becomes play within the following 0.1 s.
        Find<GameScreen>().HideFTUE();
        Assert.False(View("GameScreen/m_FTUE").activeSelf);
        Frame();
        Assert.Equal(GameStates.STATE_MENU, GameManager.Instance.GameState);
        Wait(0.1f);
        Assert.Equal(GameStates.STATE_PLAY, GameManager.Instance.GameState);
    }

    [Fact]
    public void Tips_ShowOnTheirScenesWithoutPausing()
    {
        // World 1, stage 2 has a tip, and StartGame is called directly instead of a touch; the tip
        // shows while play runs and the tutorial stays hidden.
        Boot(world: 1, level: 2);
        Frame();
        Find<StartScreen>().StartGame();
        Wait(0.2f);
        Assert.Equal("Enemies can shoot each other!", Text("GameScreen/m_tip"));
        Assert.False(View("GameScreen/m_FTUE").activeSelf);
        Assert.Equal(GameStates.STATE_PLAY, GameManager.Instance.GameState);
    }

    [Fact]
    public void J5_Retry_ResetsTheStageBehindAnInterstitialAndShowsSkipFromTheThirdReset()
    {
        int resets = 0;
        GameplayEvents.ResetLevelEvent += () => resets++;
        Boot(level: 2);
        Wait(0.2f);
        // Each pass checks that the skip button is still hidden, that ReloadScene starts the
        // fade-in at once, and that one frame later both the reset event count and LevelSkipCount
        // equal the pass number.
        for (int i = 1; i <= 3; i++)
        {
            Assert.False(View("GameScreen/m_skipLevelButton").activeSelf);
            Find<GameScreen>().ReloadScene();
            Assert.True(Playing("GameScreenFadeIn"));
            Frame();
            Assert.Equal(i, resets);
            Assert.Equal(i, LevelManager.Instance.LevelSkipCount);
        }
        // After the third reset the fade-out plays, one retry interstitial has been logged per
        // reset (three in all) and the skip button shows.
        Assert.True(Playing("GameScreenFadeOut"));
        Assert.Equal(3, Count("interstitial shown: interstitial_retry"));
        Assert.True(View("GameScreen/m_skipLevelButton").activeSelf);
    }

    [Fact]
    public void SkipButton_ShowsTimeUntilSkipAfterTheFirstTouchFollowingARetry()
    {
        Boot(level: 2);
        Wait(0.2f);
        Find<GameScreen>().ReloadScene();
        Frame();
        // Six seconds without a touch after the retry leave the button hidden, so no timer runs
        // yet.
        Wait(6f);
        Assert.False(View("GameScreen/m_skipLevelButton").activeSelf);

        // Counted from this first touch, the button is still hidden at 2 + 2.9 = 4.9 s and shows
        // at 5.1 s.
        Find<TouchArea>().OnPointerDown();
        Wait(2f);
        Find<TouchArea>().OnPointerDown();
        Wait(2.9f);
        Assert.False(View("GameScreen/m_skipLevelButton").activeSelf);
        Wait(0.2f);
        Assert.True(View("GameScreen/m_skipLevelButton").activeSelf);
    }

    [Fact]
    public void J7_WinStage_ClaimPaysTheStageGemsThenTheNextStageLoads()
    {
        Boot(level: 2);
        Wait(0.5f);
        GameplayEvents.SendLevelComplete();
        // The retry button is disabled as soon as the win is sent and is usable again once Boss1
        // has loaded.
        Assert.False(View("GameScreen/m_retryButton").GetComponent<Button>().interactable);
        // Stage 2 of world 0 is logged as world_id=1, level_id=3, and the 2 gems of the stage
        // appear as currency_earned=2.
        Assert.Contains("Analytics: game_over_stats world_id=1, level_id=3, status=complete, level_type=normal, total_enemies=3, total_players=1, time=0.4", Log);
        Assert.Contains("level_description=w1_multi_enemy, world_number=1, level_number=3, cosmetic_id=pistol_default, currency_earned=2", Log);
        Wait(1.1f);
        Assert.Equal("+2", Text("GameScreen/m_stageComplete/m_gemsWon"));
        Assert.True(View("GameScreen/m_stageComplete/m_claim").activeSelf);

        // The claim pays the +2 shown on the panel at once; the end-level interstitial and the
        // Boss1 scene follow within 1.1 s.
        Find<StageComplete>().OnClaimPressed();
        Assert.Equal(2, GemManager.Instance.gems);
        Wait(1.1f);
        Assert.Contains("interstitial shown: interstitial_end_level", Log);
        Assert.False(View("GameScreen/m_stageComplete").activeSelf);
        Assert.Equal("Boss1", SceneManager.GetActiveScene().name);
        Assert.True(View("GameScreen/m_retryButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void StageReward_AutoAwardPaysWithoutAClaim()
    {
        Boot(level: 2);
        // Set after Boot but before the win is sent; the test expects no claim button and the 2
        // gems paid without any press.
        Settings.gemSettings.autoAwardGems = true;
        Wait(0.2f);
        GameplayEvents.SendLevelComplete();
        Wait(1.2f);
        Assert.False(View("GameScreen/m_stageComplete/m_claim").activeSelf);
        Assert.Equal(2, GemManager.Instance.gems);
    }

    [Fact]
    public void Rewards_WithGemsDisabledOfferNoClaimAndPayNothing()
    {
        Boot(level: 2);
        // With gems off, the stage win offers no claim and still moves on to Boss1; the boss win
        // then offers no claim, leads to the level complete screen and leaves the total at 0.
        Settings.gemSettings.gemsEnabled = false;
        Wait(0.2f);
        GameplayEvents.SendLevelComplete();
        Wait(1.2f);
        Assert.False(View("GameScreen/m_stageComplete/m_claim").activeSelf);
        Assert.Equal("Boss1", SceneManager.GetActiveScene().name);
        GameplayEvents.SendLevelComplete();
        Wait(1f);
        Assert.False(View("GameScreen/m_levelComplete/m_claim").activeSelf);
        Frame();
        Assert.NotNull(Find<LevelCompleteScreen>());
        Assert.Equal(0, GemManager.Instance.gems);
    }

    [Fact]
    public void J8_WinBossLevel_TheThirdLevelOffersAFivefoldVideoPaidOnce()
    {
        // A stored count of 2 levels without the multiplier makes this win the one that offers
        // Claim x5.
        PlayerPrefs.SetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", 2);
        WinTheBossLevel();
        Assert.Equal("Claim x5", Text("GameScreen/m_levelComplete/m_claimText"));
        // No thanks is hidden at first and appears after another 1.5 s.
        Assert.False(View("GameScreen/m_levelComplete/m_noThanks").activeSelf);
        Wait(1.5f);
        Assert.True(View("GameScreen/m_levelComplete/m_noThanks").activeSelf);

        // The video press and a frame come before the claim, so the claim pays 5 × 10 = 50 and the
        // stored count goes back to 0.
        Find<LevelComplete>().OnVideoPressed();
        Frame();
        Find<LevelComplete>().OnClaimPressed();
        Assert.Equal(50, GemManager.Instance.gems);
        Assert.Equal("+50", Text("GameScreen/m_levelComplete/m_gemsWon"));
        Assert.Equal(0, PlayerPrefs.GetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", -1));
        Wait(1.1f);
        Assert.NotNull(Find<LevelCompleteScreen>());
    }

    [Fact]
    public void LevelReward_WithoutTheOfferClaimsTheBaseAmountAndIgnoresTheVideo()
    {
        // With no stored count there is no offer: the claim text is plain and the video icon
        // hidden.
        WinTheBossLevel();
        Assert.Equal("Claim", Text("GameScreen/m_levelComplete/m_claimText"));
        Assert.False(View("GameScreen/m_levelComplete/m_videoIcon").activeSelf);
        // The video press is ignored, with no rewarded video in the log; the claim pays the base
        // 10 and the stored count goes from 0 to 1.
        Find<LevelComplete>().OnVideoPressed();
        Frame();
        Assert.DoesNotContain("[android] rewarded video", Log);
        Find<LevelComplete>().OnClaimPressed();
        Assert.Equal(10, GemManager.Instance.gems);
        Assert.Equal(1, PlayerPrefs.GetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", -1));
    }

    [Fact]
    public void J9_BossIntroThenAFailedLevelMakesTheNextGameScreenCheckSkipAndFadeOut()
    {
        Boot(level: 3);
        Wait(0.2f);
        Assert.True(View("GameScreen/m_bossLevelIntro").activeSelf);
        Assert.Contains("[audio] Pompopom", Log);

        // The tip is forced on so the test can see that a level failure hides it.
        View("GameScreen/m_tip").SetActive(true);
        GameplayEvents.SendLevelFailedEvent();
        Assert.False(View("GameScreen/m_tip").activeSelf);
        // With LevelSkipCount at 3, a newly created game screen shows the skip button and plays
        // the fade-out within 0.1 s, the same state J5 reaches after three resets.
        LevelManager.Instance.LevelSkipCount = 3;
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN, false);
        Wait(0.1f);
        Assert.True(View("GameScreen/m_skipLevelButton").activeSelf);
        Assert.True(Playing("GameScreenFadeOut"));
    }

    [Fact]
    public void J10_LevelCompleteScreen_ShowsTheBossesUnlocksACosmeticAndStartsTheNewWorld()
    {
        // 15 stored gems plus the 10 from the boss level make 25, past the 20 at which pistol_gold
        // unlocks, so ResetGame equips it.
        PlayerPrefs.SetInt("gems", 15);
        WinTheBossLevel();
        Find<LevelComplete>().OnClaimPressed();
        Wait(1.1f);
        Assert.Equal("Big Tony", Text("LevelCompleteScreen/m_mugShot/m_text"));
        Assert.Equal("Mad Marla", Text("LevelCompleteScreen/m_mugShotNext/m_text"));
        Assert.Equal(GameStates.STATE_MENU, GameManager.Instance.GameState);

        // ResetGame starts the next world: the start screen reads Level 2, scene Level4 loads and
        // the level complete screen is gone.
        Find<LevelCompleteScreen>().ResetGame();
        Frame();
        Assert.Equal("pistol_gold", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        Assert.Equal("Level 2", Text("StartScreen/m_levelNumber"));
        Assert.Equal("Level4", SceneManager.GetActiveScene().name);
        Assert.Null(Find<LevelCompleteScreen>());
    }

    [Fact]
    public void Cosmetics_UnlockInOrderOnlyWhenTheGemsReachTheNext()
    {
        // Runs without Boot; 19 unlocks nothing, 20 unlocks pistol_gold, 59 does not reach the
        // next one, and 1000 reaches pistol_laser.
        int callbacks = 0;
        ProjectCosmetics.Instance.TryGetNextUnlock(19, () => callbacks++);
        Assert.Equal("pistol_default", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        ProjectCosmetics.Instance.TryGetNextUnlock(20, () => callbacks++);
        ProjectCosmetics.Instance.TryGetNextUnlock(59, () => callbacks++);
        Assert.Equal("pistol_gold", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        ProjectCosmetics.Instance.TryGetNextUnlock(1000, () => callbacks++);
        ProjectCosmetics.Instance.TryGetNextUnlock(1000, () => callbacks++);
        Assert.Equal("pistol_laser", ProjectCosmetics.Instance.GetEquippedCosmetic().clientID);
        // The expected total is 5 for the five calls, including those that unlock nothing.
        Assert.Equal(5, callbacks);
    }

    [Fact]
    public void J11_GemCounter_CountsUpOverTheAnimationAndJumpsOnADecrease()
    {
        Boot(world: 1);
        Wait(0.1f);
        // Added 0.1 s after boot; 0.9 s later the counter shows 40 to 50 of the 90, still counting
        // up, and one second after that it shows the full 90.
        GemManager.Instance.AddGems(90);
        Wait(0.9f);
        int shown = int.Parse(Text("StartScreen/GemUI/m_text"));
        Assert.InRange(shown, 40, 50);
        Wait(1f);
        Assert.Equal("90", Text("StartScreen/GemUI/m_text"));

        // A decrease is shown without counting: one frame later the counter reads 50, and the
        // preference gems holds 50.
        GemManager.Instance.AddGems(-40);
        Frame();
        Assert.Equal("50", Text("StartScreen/GemUI/m_text"));
        Assert.Equal(50, PlayerPrefs.GetInt("gems", 0));
    }

    [Fact]
    public void GemCounter_HiddenWhenGemsAreDisabled()
    {
        // Set before Boot; the gem counter on the start screen is then hidden.
        Settings.gemSettings.gemsEnabled = false;
        Boot(world: 1);
        Frame();
        Assert.False(View("StartScreen/GemUI").activeSelf);
    }

    [Fact]
    public void Levels_WorldsPastTheListStartAgain()
    {
        // For world 2, the right mugshot, which names the next level's boss, shows Big Tony again.
        Boot(world: 2, level: 2);
        Frame();
        Assert.Equal("Big Tony", Text("StartScreen/m_mugshotRight/m_text"));
        Find<StartScreen>().StartGame();
        Frame();
        // Finishing world 2 moves World to 3 and opens the level complete screen; the new world
        // loads scene Level1 again while DisplayWorld reads 4.
        LevelManager.Instance.NextLevel();
        Assert.Equal(3, LevelManager.Instance.World);
        Assert.NotNull(Find<LevelCompleteScreen>());
        LevelManager.Instance.LoadNewWorld();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Equal(4, LevelManager.Instance.DisplayWorld);
    }
}
