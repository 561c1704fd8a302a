/*
 * Drives the in-game HUD by reacting to gameplay events: it shows tutorial panels and tips chosen
 * by the current scene name, runs the end-of-stage and end-of-level sequences, fades the screen
 * around retries, and reveals a skip-level button. Handlers are subscribed in Awake and removed in
 * OnDestroy. Most of them change shared flags (m_ftue, m_levelCompleted, m_skipThisLevel) that
 * later handlers read. The skip button appears either after a timed wait, or at once when the
 * reset count reaches a threshold. The skip itself is applied in Update when the ads controller
 * raises its flag.
 */
using KWCore;
using KWCore.Utils;
using KWCore.UI;
using KWGameplay;
using KWAnalytics.Analytics;
using UnityEngine;
using UnityEngine.UI;
using KWGameSettings.GameSettings;

/// <summary>
/// This class is the bridge between gameplay events and UI.
/// Here we can show UI stuff when certain gameplay events happen.
/// </summary>
public class GameScreen : KWCore.UI.Screen
{
	/// <summary>
	/// Name of the animation clip for FTUE 01 screen
	/// Used to play the respective animation
	/// </summary>  
	private const string ANIM_FTUE01 = "FTUE01";

	/// <summary>
	/// Name of the animation clip for FTUE 02 screen
	/// Used to play the respective animation
	/// </summary> 
	private const string ANIM_FTUE02 = "FTUE02";

	/// <summary>
	/// Name of the animation clip for FTUE 03 screen
	/// Used to play the respective animation
	/// </summary> 
	private const string ANIM_FTUE03 = "FTUE03";

	/// <summary>
	/// Name of the animation clip for FTUE 04 screen
	/// Used to play the respective animation
	/// </summary> 
	private const string ANIM_FTUE04 = "FTUE04";

	/// <summary>
	/// Name of the animation clip for GameScreenFadeOut screen
	/// Used to play the respective animation
	/// </summary>
	private const string ANIM_GAMESCREENFADEOUT = "GameScreenFadeOut";

	/// <summary>
	/// Name of the animation clip for GameScreenFadeIn screen
	/// Used to play the respective animation
	/// </summary>
	private const string ANIM_GAMESCREENFADEIN = "GameScreenFadeIn";

    [SerializeField] private UIAnimator m_pasiveFTUEAnimator;
    [SerializeField] private GameObject m_FTUE;
    [SerializeField] private FTUEinteractive m_FTUE_interactive;
    [SerializeField] private GameObject m_continueButton;
    [SerializeField] private GameObject m_level3Tip;
    [SerializeField] private GameObject m_bossKillFlash;
    [SerializeField] private Text m_levelNumber;
    [SerializeField] private GameObject m_skipLevelButton;
    [SerializeField] private GameObject m_bossLevelIntro;
    [SerializeField] private StageComplete m_stageComplete;
    [SerializeField] private LevelComplete m_levelComplete;
    [SerializeField] private Button m_retryButton;
    [SerializeField] private Text m_tip;
    private UIAnimator m_animator;
    private Animator m_retryButtonAnim;
    /// <summary>
    /// Handle of the latest RunTimeOut coroutine, kept so a newer timer can stop it first; it is
    /// not cleared when the coroutine ends.
    /// </summary>
    private Coroutine m_timeout;
    /// <summary>
    /// True while the current scene matched a tutorial trigger in CheckFTUE; ShowSkipButton stays
    /// hidden while it is set.
    /// </summary>
    private bool m_ftue;
    private bool m_levelCompleted;
    private bool m_ftue01;
    /// <summary>
    /// Gate for TryShowTimeOut: true means no timer is waiting to be started. ReloadScene and
    /// LevelTransitionFinished clear it, and the next touch or tutorial close sets it back and
    /// starts one timer, so later touches in the same attempt do nothing.
    /// </summary>
    private bool m_skipThisLevel = true;
    /// <summary>
    /// Static, so it carries over to the next instance of this screen; set on level failure and
    /// read and cleared by the next Start.
    /// </summary>
    private static bool s_failed;

    private void Awake()
    {
        m_animator = GetComponent<UIAnimator>();
        // The animator under the retry button plays its flashing, which is paused on level
        // completion and resumed on the next transition.
        m_retryButtonAnim = m_retryButton.gameObject.GetComponentInChildren<Animator>();
        // The localised pattern receives DisplayWorld as its format argument.
        m_levelNumber.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"), MonoSingleton<LevelManager>.Instance.DisplayWorld);
        // These events are reached through their types rather than an instance, so they outlive
        // this screen; every handler added here is removed in OnDestroy.
        GameplayEvents.BossKilledEvent += GameplayEvents_BossKilledEvent;
        GameplayEvents.LevelFailedEvent += GameplayEvents_LevelFailedEvent;
        GameplayEvents.BossLevelEvent += GameplayEvents_BossLevelEvent;
        GameplayEvents.InputOverridePopup += GameplayEvents_InputOverridePopup;
        GameplayEvents.ResetLevelEvent += GameplayEvents_ResetLevel;
        GameplayEvents.LevelComplete += GameplayEvents_LevelComplete;
        GameplayEvents.LevelTransitionFinished += GameplayEvents_LevelTransitionFinished;
        TouchArea.Input += Started;
        GameplayEvents.FTUEClosed += FTUEClosed;
    }

    private void FTUEClosed()
    {
        TryShowTimeOut();
    }

    //Request to only show the waiting timer for tap to try again when the player has pushed the try again button at least once
    private void TryShowTimeOut()
    {
        // Example: after a retry the flag is false, so the first touch stops the old timer, sets
        // the flag and starts a fresh RunTimeOut; a second touch finds the flag true and changes
        // nothing.
        if (m_timeout != null && !m_skipThisLevel)
        {
            StopCoroutine(m_timeout);
        }

        if (!m_skipThisLevel)
        {
            m_skipThisLevel = true;
            m_timeout = StartCoroutine(RunTimeOut());
        }
    }

    private void Started(TouchArea.PressType press)
    {
        TryShowTimeOut();
    }

    private void CheckTips()
    {
        var tipTriggers = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.tipTriggers;
        // The prefix is added so the name can be compared with the trigger strings from game
        // settings; a scene that matches neither trigger leaves the tip as it was.
        var name = "SceneName:" + LevelManager.Instance.GetCurrentSceneName();

        if (name == tipTriggers.tipMultiEnemy)
        {
            m_tip.gameObject.SetActive(true);
            m_tip.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.UnlimitedBullets");
        }
        else if (name == tipTriggers.tipSelfShot)
        {
            m_tip.gameObject.SetActive(true);
            m_tip.text = Umbrella.Instance.Localisation.GetLocalisedString("Tutorial.EnemiesHitThemselves");
        }
    }

    /// <summary>
    /// Returns whether the current scene is a tutorial scene. Triggers are tested in order and the
    /// first match picks the animation; no match clears m_ftue.
    /// </summary>
    private bool CheckFTUE(bool showInputFTUEHand = true)
    {
        m_ftue = true;
        var ftueTriggers = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.ftueTriggers;

        var name = "SceneName:" + LevelManager.Instance.GetCurrentSceneName();
        string anim = null;
        if (name == ftueTriggers.FTUE1)
        {
            m_ftue01 = true;
            anim = ANIM_FTUE01;
        }
        else if (name == ftueTriggers.FTUE2)
        {
            anim = ANIM_FTUE02;
        }
        else if (name == ftueTriggers.FTUE3)
        {
            anim = ANIM_FTUE03;
        }
        else if (name == ftueTriggers.FTUE4)
        {
            anim = ANIM_FTUE04;
        }
        else
        {
            m_ftue = false;
        }

        if (m_ftue)
        {
            // Pause gameplay
            GameManager.Instance.GameState = GameStates.STATE_MENU;            
            // Gameplay stays paused in the menu state until HideFTUE resumes it through
            // DelayControl.
            m_FTUE.SetActive(true);
            m_pasiveFTUEAnimator.PlayAnimation(anim);
            GameplayEvents.SendShowFTUEHand(false);
        }

        // When asked, the input hand is shown only for non-tutorial scenes; Start passes false so
        // the hand is left alone on first load.
        if (showInputFTUEHand)
        {
            GameplayEvents.SendShowFTUEHand(!m_ftue);
        }
        return m_ftue;
    }

    private void Start()
    {
        // Without a tutorial, play resumes after 0.1 s and the skip timer starts straight away
        // instead of waiting for a touch.
        if (!CheckFTUE(false))
        {
            m_FTUE.SetActive(false);
            StartCoroutine(DelayControl(0.1f));
            m_timeout = StartCoroutine(RunTimeOut());
        }

        CheckTips();

        // A new screen created after a failure fades out and may show the skip button at once.
        if (s_failed)
        {
            SkipCheck();
            FadeOut();
            s_failed = false;
        }
    }

    private System.Collections.IEnumerator RunTimeOut()
    {
        GameSettings settings = Umbrella.Instance.GameSettings.GetGameSettings();
        // The delay is set in milliseconds and waits in scaled time, e.g. 2500 gives 2.5 s; a
        // value of 0 skips the wait.
        if (settings.gameplaySettings.timeUntilSkip != 0) yield return new WaitForSeconds(settings.gameplaySettings.timeUntilSkip / 1000f);
        if (settings.gameplaySettings.skipEnabled) ShowSkipButton();
    }

    private void SkipCheck()
    {
        var skipThreshold = Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.skipFailCount;

        // The count is raised on each level reset, so with skipFailCount 3 the button appears once
        // the third reset has been counted.
        if (MonoSingleton<LevelManager>.Instance.LevelSkipCount >= skipThreshold && Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.skipEnabled)
        {
            ShowSkipButton();
        }
    }

    public void OnSettingsPressed()
    {
        // Settings are blocked from completion until LevelTransitionFinished clears the flag.
        if (!m_levelCompleted)
        {
            PopUpBase.ShowPopup<PopUpSettings>("Prefabs/Popups/PopUpSettings");
        }
    }

    private void OnDestroy()
    {
        GameplayEvents.BossKilledEvent -= GameplayEvents_BossKilledEvent;
        GameplayEvents.LevelFailedEvent -= GameplayEvents_LevelFailedEvent;
        GameplayEvents.BossLevelEvent -= GameplayEvents_BossLevelEvent;
        GameplayEvents.InputOverridePopup -= GameplayEvents_InputOverridePopup;
        GameplayEvents.ResetLevelEvent -= GameplayEvents_ResetLevel;
        GameplayEvents.LevelComplete -= GameplayEvents_LevelComplete;
        GameplayEvents.LevelTransitionFinished -= GameplayEvents_LevelTransitionFinished;
        TouchArea.Input -= Started;
        GameplayEvents.FTUEClosed -= FTUEClosed;
    }

    private void GameplayEvents_LevelComplete()
    {
        // Gameplay stops in the between-stages state and retrying is disabled so the result cannot
        // be undone during the success sequence.
        GameManager.Instance.GameState = GameStates.INBETWEEN_STAGES;
        m_levelCompleted = true;
        m_tip.gameObject.SetActive(false);
        m_retryButton.interactable = false;

        // Ordinary stages get the stage win sequence, while boss levels get the level complete
        // sequence.
        if (!MonoSingleton<LevelManager>.Instance.IsLevelBoss)
        {
            //Mute the retry button flashing before the level is failed
            m_retryButtonAnim.speed = 0;

            StartCoroutine(DelaySuccess(this.StageComplete));
            
        }
        else // If boss
        {
            StartCoroutine(DelaySuccess(this.LevelComplete));
        }

        HideSkipButton();

        // Analytics are sent now, before the delayed success callback runs.
        LevelCompleteAnalytics();
    }

    #region Level complete

    private void LevelComplete()
    {
        m_levelComplete.gameObject.SetActive(true);
        // NextLevel is handed to the animation, which decides when to call it.
        m_levelComplete.PlayLevelCompleteAnimation(MonoSingleton<LevelManager>.Instance.NextLevel);
    }

    #endregion

    #region Stage complete

    private void StageComplete()
    {
        m_stageComplete.gameObject.SetActive(true);
        m_stageComplete.PlayStageWinAnimation(() =>
        {
            // The interstitial is requested without a completion callback, so the next level loads
            // without waiting on it.
            Umbrella.Instance.Ads.TryToShowInterstitial("interstitial_end_level");
            m_stageComplete.gameObject.SetActive(false);

            MonoSingleton<LevelManager>.Instance.NextLevel();
        });
    }

    #endregion

    private System.Collections.IEnumerator DelaySuccess(System.Action callBack)
    {
        // The delay is in milliseconds and uses real time, so a changed time scale does not
        // stretch it.
        yield return new WaitForSecondsRealtime(Umbrella.Instance.GameSettings.GetGameSettings().gameplaySettings.endOfStageDelay / 1000f);
        callBack();
    }

    private void GameplayEvents_BossKilledEvent()
    {
    }

    public void EnableContinueButton()
    {
        m_continueButton.SetActive(true);
    }

    private System.Collections.IEnumerator DelayControl(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Resuming is delayed briefly so input used to close a panel is not taken as gameplay
        // input.
        MonoSingleton<GameManager>.Instance.GameState = GameStates.STATE_PLAY;
    }

    public void HideFTUE()
    {
        // FTUEClosed is raised first, which reaches FTUEClosed here and may start the skip timer.
        GameplayEvents.SendFTUEClosed();
        m_continueButton.SetActive(false);
        StartCoroutine(DelayControl(0.1f));
        m_FTUE.SetActive(false);
    }

    public void ReloadScene()
    {
        // The level is reset only after the fade-in animation and then the interstitial have both
        // finished, so the reset happens behind a covered screen.
        FadeIn(() => {

            Umbrella.Instance.Ads.TryToShowInterstitial("interstitial_retry", () =>
            {
                // Sent to the LevelManager
                MonoSingleton<LevelManager>.Instance.ResetCurrentLevel();

                GameplayEvents.SendShowFTUEHand(true);

                FadeOut();


                // CheckFTUE resends the hand state and overrides the show-hand call above when the
                // scene is a tutorial.
                CheckFTUE();

                SkipCheck();
                // The timer is stopped and the gate cleared so the next skip countdown starts on
                // the player's first touch.
                m_skipThisLevel = false;            

                if(m_timeout != null)
                {
                    StopCoroutine(m_timeout);
                }

            });
        });
    }

    public void FadeIn(System.Action callback)
    {
        m_animator.PlayAnimation(ANIM_GAMESCREENFADEIN, callback);
    }

    private void FadeOut()
    {
        m_animator.PlayAnimation(ANIM_GAMESCREENFADEOUT);
    }

    private void GameplayEvents_LevelFailedEvent()
    {
        s_failed = true;
        m_tip.gameObject.SetActive(false);
    }

    private void GameplayEvents_ResetLevel()
    {
        // Each reset counts toward skipFailCount in SkipCheck.
        MonoSingleton<LevelManager>.Instance.LevelSkipCount++;
        GameplayEvents.SendShowFTUEHand(true);
    }

    private void ShowSkipButton()
    {
        // The button is never shown during a tutorial scene.
        if (!m_ftue)
        {
            m_skipLevelButton.SetActive(true);
        }
    }

    private void HideSkipButton()
    {
        m_skipLevelButton.SetActive(false);
    }

    public void SkipButtonPressed()
    {
        // The skip is not applied here; Update applies it once the ads controller sets its
        // skipLevel flag.
        YAdsController.ShowVideo(1, "跳过关卡", "");
    }

    private void HandleAfterSkipReward(KWAds.Ads.AdsManager.VideoResult obj)
    {

        if (obj == KWAds.Ads.AdsManager.VideoResult.Finished)
        {
            MonoSingleton<LevelManager>.Instance.SkipLevel();
            HideSkipButton();
            GameplayEvents.SendShowFTUEHand(false);
            SkipLevelAnalytics();
        }
        else if (obj == KWAds.Ads.AdsManager.VideoResult.FailedNoInternet)
        {
            Umbrella.Instance.Core.ShowPopUpInfo();
        }
    }

    private void GameplayEvents_BossLevelEvent()
    {
        // Boss levels show an intro and play a sound.
        m_bossLevelIntro.SetActive(true);
        Umbrella.Instance.Audio.PlayOneShotSFX(Umbrella.Instance.Audio.AudioSoundList.Pompopom);
    }

    private void GameplayEvents_InputOverridePopup()
    {
        m_skipLevelButton.SetActive(false);
    }

    private void GameplayEvents_LevelTransitionFinished()
    {
        // Prepares the next level: settings are allowed again, tutorial and tips are rechecked for
        // the new scene, and the skip timer is rearmed for the first touch.
        m_levelCompleted = false;
        CheckFTUE();
        CheckTips();
        m_skipThisLevel = false;

        //Unmute the retry button flashing before the level is failed
        m_retryButtonAnim.speed = 1;
        m_retryButton.interactable = true;
        
    }

    private void SkipLevelAnalytics()
    {
        var world = MonoSingleton<LevelManager>.Instance.World;
        var lvl = MonoSingleton<LevelManager>.Instance.Level;
        var isBoss = MonoSingleton<LevelManager>.Instance.IsLevelBoss;
        // World and level are reported as read from the level manager, without an offset.
        var time = MonoSingleton<LevelManager>.Instance.TimeSinceLevelLoaded();

        var parms = new AnalyticsHandler.Param[]{
			new AnalyticsHandler.Param("world_id", world.ToString()),
            new AnalyticsHandler.Param("level_id", lvl),
            new AnalyticsHandler.Param("level_type", isBoss ? "boss" : "normal"),
            new AnalyticsHandler.Param("time", time),
        };

        Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.SKIP_LEVEL, parms);
    }

    private void LevelCompleteAnalytics()
    {
        // World and level are reported one higher than stored, e.g. world 0 level 4 is sent as 1
        // and 5.
        var world = MonoSingleton<LevelManager>.Instance.World + 1;
        var lvl = MonoSingleton<LevelManager>.Instance.Level + 1;
        var isBoss = MonoSingleton<LevelManager>.Instance.IsLevelBoss;
        var enemies = MonoSingleton<LevelManager>.Instance.CountLevelEnemies();
        var players = MonoSingleton<LevelManager>.Instance.CountLevelPlayers();
        var time = MonoSingleton<LevelManager>.Instance.TimeSinceLevelLoaded();

        var gemSettings = Ellavio.GetGameSettings().gemSettings;
        int gemsEarned = 0;
        // Currency earned is 0 when gems are disabled; otherwise boss levels report
        // levelCompleteGems and ordinary stages stageCompleteGems.
        if (gemSettings.gemsEnabled)
        {
            if(isBoss)
            {
                gemsEarned = gemSettings.levelCompleteGems;
            }
            else
            {
                gemsEarned = gemSettings.stageCompleteGems;
            }
        }

        ProjectCosmeticScriptable cosmeticUsed = ProjectCosmetics.Instance.GetEquippedCosmetic();

        var parms = new AnalyticsHandler.Param[]{
			new AnalyticsHandler.Param("world_id", world.ToString()),
            new AnalyticsHandler.Param("level_id", lvl),
            new AnalyticsHandler.Param("status", "complete"),
            new AnalyticsHandler.Param("level_type", isBoss ? "boss" : "normal"),
            new AnalyticsHandler.Param("total_enemies", enemies),
            new AnalyticsHandler.Param("total_players", players),
            new AnalyticsHandler.Param("time", time),
            new AnalyticsHandler.Param("level_description", MonoSingleton<LevelManager>.Instance.GetLevelClientID()),
            new AnalyticsHandler.Param("world_number", world),
             new AnalyticsHandler.Param("level_number", lvl),
          new AnalyticsHandler.Param("cosmetic_id", cosmeticUsed.clientID),
            new AnalyticsHandler.Param("currency_earned", gemsEarned),
        };

        Umbrella.Instance.Analytics.SendEvent(GunPuzzleAnalyticEvents.GAME_OVER_STATS, parms);
    }

    public void Update()
    {
        // The flag is polled every frame and cleared after handling, so each granted skip is
        // applied once.
        if(YAdsController.skipLevel)
        {
            MonoSingleton<LevelManager>.Instance.SkipLevel();
            HideSkipButton();
            GameplayEvents.SendShowFTUEHand(false);
            SkipLevelAnalytics();

            YAdsController.skipLevel = false;
        }
    }
}
