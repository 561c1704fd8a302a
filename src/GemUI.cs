/*
 * Shows the player's gem count, counting up over about 1.8 seconds when the total rises and
 * jumping straight to it otherwise. The change handler sets a target and a per-second rate, Update
 * moves the shown value each frame, and SetText rounds it for display.
 */
using KWAds.Ads;
using KWAnalytics.Analytics;
using KWCore;
using KWCore.Utils;
using KWGameSettings.GameSettings;
using UnityEngine;
using UnityEngine.UI;

public class GemUI : MonoBehaviour
{
    private const float GEM_ANIM_LENGTH = 1.8f;

    [SerializeField] private Text m_text;

    private float m_currentValue = 0;
    private float m_increaseScale = 0;
    private int m_increaseValueTarget = 0;
    private bool m_increase = false;


    private void Awake()
    {
        GameplayEvents.GemValueChanged += GameplayEvents_GemValueChanged;
    }

    private void OnDestroy()
    {
        GameplayEvents.GemValueChanged -= GameplayEvents_GemValueChanged;
    }

    private void GameplayEvents_GemValueChanged()
    {
        m_increase = m_currentValue < MonoSingleton<GemManager>.Instance.gems;
        m_increaseValueTarget = MonoSingleton<GemManager>.Instance.gems;

        float difference = m_increaseValueTarget - m_currentValue;
        // Example: going from 100 to 190 gives 90 / 1.8 = 50 gems per second.
        m_increaseScale = difference / GEM_ANIM_LENGTH;
    }

    private void Start()
    {
        var settings = Ellavio.GetGameSettings();

        // The object is hidden when gems are disabled, but it stays subscribed.
        gameObject.SetActive(settings.gemSettings.gemsEnabled);

        SetText(MonoSingleton<GemManager>.Instance.gems);
        m_currentValue = m_increaseValueTarget = MonoSingleton<GemManager>.Instance.gems;
    }

    private void Update()
    {
        if (m_increase)
        {
            // The last step may pass the target, and the next frame then snaps to it.
            if (m_increaseValueTarget > m_currentValue)
            {
                m_currentValue += m_increaseScale * Time.deltaTime;
                SetText(m_currentValue);
            }
            else
            {
                m_increase = false;
                SetText(m_increaseValueTarget);
            }
        }
        else
        {
            m_currentValue = m_increaseValueTarget;
            SetText(m_increaseValueTarget);
        }
    }

    private void SetText(float value)
    {
        // Rounds and groups thousands, e.g. 12345.6 shows as 12,346.
        m_text.text = Mathf.Round(value).ToString("#,##0");
    }
}
