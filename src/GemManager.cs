/*
 * Keeps the player's gem count, loaded from storage under the "gems" key when the singleton wakes;
 * each AddGems changes it, writes it back and raises GemValueChanged.
 */
using KWCore.Utils;

/// <summary>
/// The player's gems, persisted.
/// </summary>
public class GemManager : MonoSingleton<GemManager>
{
    private const string KEY_GEMS = "gems";

    public int gems { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        gems = Ellavio.GetInt(KEY_GEMS, 0, null);
    }

    public void AddGems(int amount)
    {
        gems += amount;
        Ellavio.SetInt(KEY_GEMS, gems, null);
        GameplayEvents.SendGemValueChanged();
    }
}
