/*
 * Runs the stage-complete gem panel, which has no multiplier or video offer. PlayStageWinAnimation
 * shows the stage gem amount and then takes one of three paths: it auto-awards through
 * OnClaimPressed, waits for the claim button, or skips gems when they are disabled or the amount
 * is not positive. OnClaimPressed grants the gems. DelayedCallback resets the visuals one second
 * later and then invokes the callback stored by PlayStageWinAnimation.
 */
using KWCore;
using KWCore.UI;
using KWGameSettings;
using GameSettings = KWGameSettings.GameSettings;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StageComplete : MonoBehaviour
{
    // Defines
    private const float WAIT_TIME = 1f;

    // Animations
    private const string ANIM_EMPTY = "Empty";
    private const string ANIM_YOUWIN = "YouWin";
    private const string ANIM_YOUWININTRO = "YouWinIntro";
    private const string ANIM_YOUWINOUTRO = "YouWinOutro";

    // Public Serialized Editor Variables
    [SerializeField] private UIAnimator m_animator = null;
    [SerializeField] private Text m_gemsWon = null;
    [SerializeField] private ParticleSystem m_gemsEffect = null;
    [SerializeField] private Button m_claim = null;

    // Private Variables
    private Action m_callback = null;

    /// <summary>
    /// Start us as disabled
    /// </summary>
    private void Start()
    {
        GameSettings.GameSettings settings = Ellavio.GetGameSettings();

        // The claim button needs all three: manual claiming, gems enabled and a positive stage
        // amount. For example, an amount of 0 hides it.
        m_claim.gameObject.SetActive(!settings.gemSettings.autoAwardGems && settings.gemSettings.gemsEnabled && settings.gemSettings.stageCompleteGems > 0);
    }

    /// <summary>
    /// Play the animation
    /// </summary>
    public void PlayStageWinAnimation(Action callback)
    {
        GameSettings.GameSettings settings = Ellavio.GetGameSettings();
        GameSettings.GameSettings.GemSettings gemSettings = settings.gemSettings;

        m_gemsWon.text = "+" + gemSettings.stageCompleteGems;
        m_claim.interactable = true;               
        // This visibility ignores the amount; the else branch below hides the button again when
        // gems are off or zero.
        m_claim.gameObject.SetActive(!settings.gemSettings.autoAwardGems);

        // A zero or negative stage amount is treated the same as gems being disabled.
        bool gemsEnabled = gemSettings.gemsEnabled && gemSettings.stageCompleteGems > 0;

        if (gemsEnabled)
        {
            if (settings.gemSettings.autoAwardGems)
            {
                //automatically award gems and play the animation
                m_animator.PlayAnimation(ANIM_YOUWININTRO, OnClaimPressed, 0f, false);
            }
            else
            {
                //animate without automatically awarding gems
                m_animator.PlayAnimation(ANIM_YOUWININTRO, null, 0f, false);
            }
        }
        else
        {
            m_claim.gameObject.SetActive(false);
            m_animator.PlayAnimation(ANIM_YOUWIN, callback, 0f, false);
        }

        // Stored in every branch, so DelayedCallback can invoke it after any claim.
        m_callback = callback;
    }

    /// <summary>
    /// The claim button has been pressed
    /// </summary>
    public void OnClaimPressed()
    {
        GameSettings.GameSettings settings = Ellavio.GetGameSettings();
        GameSettings.GameSettings.GemSettings gemSettings = settings.gemSettings;

        // Hiding the button is what stops a second press; there is no separate claimed flag.
        m_claim.gameObject.SetActive(false);

        // Turn on the gem burst effect
        m_gemsEffect.gameObject.SetActive(true);

        // Get amount to reward
        int stageCompleteGems = gemSettings.stageCompleteGems;
        GemManager.Instance.AddGems(stageCompleteGems);

        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Gems, 0, true);
        StartCoroutine(DelayedCallback());
    }

    /// <summary>
    /// Delayed callback
    /// </summary>
    IEnumerator DelayedCallback()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        // Resets the animation and turns off the burst effect before handing control back through
        // the callback.
        m_animator.PlayAnimation(ANIM_EMPTY, null, 0f, false);
        m_gemsEffect.gameObject.SetActive(false);
        m_callback();
    }
}
