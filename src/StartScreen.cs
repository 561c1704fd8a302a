using System.Collections;
using KWAds;
using KWCore;
using KWCore.UI;
using KWCore.Utils;
using KWGameplay;
using KWMarket;
using KWServer.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Home screen: level number, portraits of the previous, current and next world, and tap anywhere
/// to start.
/// </summary>
public class StartScreen : KWCore.UI.Screen
{
    // Public Variables
    [SerializeField] private MugShot m_mugshotCenter = null;
    [SerializeField] private MugShot m_mugshotLeft = null;
    [SerializeField] private MugShot m_mugshotRight = null;
    [SerializeField] private Text m_levelNumber = null;
    [SerializeField] private GameObject m_startButton = null;
    [SerializeField] private Transform m_ambientContainer = null;

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Display game ready to play
        GameManager.Instance.GameState = GameStates.STATE_MENU;

        // Play
        TouchArea.Input += TouchArea_Input;

        //level number
        m_levelNumber.text = string.Format(Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"), LevelManager.Instance.DisplayWorld);

        StartCoroutine(DelayedStartButton());

        Debug.Log("开始游戏");

        // Make sure the ad bridge object exists
        if (!GameObject.Find("AndroidCallUnity"))
        {
            // Named exactly as the lookup above expects, so later visits find it instead of adding
            // a second controller.
            new GameObject { name = "AndroidCallUnity" }.AddComponent<YAdsController>();
        }
    }

    /// <summary>
    /// Called when the GameObject is destroyed
    /// </summary>
    private void OnDestroy()
    {
        // TouchArea.Input is static; without this removal it would keep calling into a destroyed
        // screen.
        TouchArea.Input -= TouchArea_Input;
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // Mega centrally display the stage image
        int world = LevelManager.Instance.World;

        // There is no world before 0, so the left portrait stays hidden there.
        m_mugshotLeft.gameObject.SetActive(world > 0);
        if (world > 0)
        {
            m_mugshotLeft.TakePhoto(world - 1);
        }

        m_mugshotCenter.TakePhoto(world);
        m_mugshotRight.TakePhoto(world + 1);

        // If we're on the first run, automatically begin
        if (LevelManager.Instance.World == 0)
        {
            // Still goes through the connection check; without a connection the screen simply
            // stays up.
            StartGame();
        }

        // Try to show cross promotion ambiently on the screen
        Umbrella.Instance.CrossPromotion.TryShowCrossPromotionAmbient(m_ambientContainer);

        // Try to display subscription popup
        Umbrella.Instance.Market.TryShowGameSubscriptionPopUp();

        Umbrella.Instance.Market.TryToShowSpecialOfferAtLocation("home", true);

        
        YAdsController.HideSplash();
    }


    private IEnumerator DelayedStartButton()
    {
        yield return new WaitForSeconds(0.1f);
        m_startButton.SetActive(true);
    }


    /// <summary>
    /// Start playing
    /// </summary>
    public void StartGame()
    {
        // Check internet connection
        if (Umbrella.Instance.Core.CheckForConnectionToPlay())
        {
            // Reached only when the connection check passes; otherwise no screen change and no
            // start event.
            GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.GAMEPLAY_SCREEN, false);
            GameplayEvents.SendGameStartedEvent();
        }
    }


    public void OnSettingsPressed()
    {
        PopUpBase.ShowPopup<PopUpSettings>("Prefabs/Popups/PopUpSettings", null);
    }


    /// <summary>
    /// TouchArea_Input
    /// </summary>
    private void TouchArea_Input(TouchArea.PressType press)
    {
        // Only player-area presses start the game; other press types are ignored.
        if (press != TouchArea.PressType.PRESS_TYPE_PLAYER) return;
        StartGame();

        
    }
}
