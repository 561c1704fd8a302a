/// <summary>
/// Gameplay events between the level scenes, the managers and the UI. The events are static, so handlers stay
/// registered until removed.
/// </summary>
public static class GameplayEvents
{
    /// <summary>
    /// Handlers for events that carry no data; BoolEvent handlers get one flag.
    /// </summary>
    public delegate void BasicEvent();
    public delegate void BoolEvent(bool value);

    /// <summary>
    /// Each event is null until something subscribes, and the Send methods below use ?.Invoke, so
    /// raising an event with no handlers does nothing.
    /// </summary>
    public static event BasicEvent GameStarted;
    public static event BasicEvent BossKilledEvent;
    public static event BasicEvent LevelFailedEvent;
    public static event BasicEvent BossLevelEvent;
    public static event BasicEvent InputOverridePopup;
    public static event BasicEvent ResetLevelEvent;
    /// <summary>
    /// The host's "win" command raises LevelComplete and its "fail" command raises
    /// LevelFailedEvent, each followed by one frame.
    /// </summary>
    public static event BasicEvent LevelComplete;
    public static event BasicEvent LevelTransitionFinished;
    public static event BasicEvent FTUEClosed;
    public static event BasicEvent GemValueChanged;
    public static event BoolEvent ShowFTUEHand;

    /// <summary>
    /// Handlers run synchronously in the order they subscribed; if one throws, the handlers after
    /// it do not run for that send.
    /// </summary>
    public static void SendGameStartedEvent()
    {
        GameStarted?.Invoke();
    }

    public static void SendBossKilledEvent()
    {
        BossKilledEvent?.Invoke();
    }

    public static void SendLevelFailedEvent()
    {
        LevelFailedEvent?.Invoke();
    }

    public static void SendBossLevelEvent()
    {
        BossLevelEvent?.Invoke();
    }

    public static void SendInputOverridePopup()
    {
        InputOverridePopup?.Invoke();
    }

    public static void SendResetLevelEvent()
    {
        ResetLevelEvent?.Invoke();
    }

    public static void SendLevelComplete()
    {
        LevelComplete?.Invoke();
    }

    public static void SendLevelTransitionFinished()
    {
        LevelTransitionFinished?.Invoke();
    }

    public static void SendFTUEClosed()
    {
        FTUEClosed?.Invoke();
    }

    /// <summary>
    /// GemManager.AddGems raises this only after storing the new total, so a handler that reads
    /// gems sees the updated count.
    /// </summary>
    public static void SendGemValueChanged()
    {
        GemValueChanged?.Invoke();
    }

    /// <summary>
    /// Shows or hides the tutorial hand that points at the input.
    /// </summary>
    public static void SendShowFTUEHand(bool show)
    {
        ShowFTUEHand?.Invoke(show);
    }
}
