/*
 * Runs the level-complete gem reward panel. PlayLevelCompleteAnimation reads the gem settings and
 * keeps a saved count of levels since the last multiplier offer. It then chooses between a plain
 * claim and a video offer worth five times the gems. Every reward path goes through ClaimReward,
 * which grants gems at most once per instance, plays the burst and sound, and invokes the stored
 * callback one second later. A video reward arrives as the static YAdsController.doubleRewards
 * flag, which Update polls each frame and clears after claiming the multiplied amount.
 */
using KWCore;
using KWCore.UI;
using KWGameSettings;
using GameSettings = KWGameSettings.GameSettings;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelComplete : MonoBehaviour
{
    // Defines
    private const float WAIT_TIME = 1f;
    /// <summary>
    /// Multiplies the level gem reward when it is claimed through the video offer, so 10 gems
    /// become 50.
    /// </summary>
    private const int VIDEO_MULTIPLIER = 5;
    private const string AD_LOCATION = "reward_level_complete";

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
    [SerializeField] private Text m_claimText = null;
    [SerializeField] private Image m_videoIcon = null;
    [SerializeField] private Button m_noThanks = null;
    // Private Variables
    private Action m_callback = null;
    /// <summary>
    /// Set when the multiplier offer is made; OnVideoPressed does nothing while it is false.
    /// </summary>
    private bool m_videoOffered = false;
    /// <summary>
    /// Once set, ClaimReward returns early, and nothing in this class clears it, so an instance
    /// grants one reward.
    /// </summary>
    private bool m_rewardClaimed = false;

    /// <summary>
    /// Play the animation
    /// </summary>
    public void PlayLevelCompleteAnimation(Action callback)
    {
        //show gems won in the ux  
        GameSettings.GameSettings settings = Ellavio.GetGameSettings();
        GameSettings.GameSettings.GemSettings gemSettings = settings.gemSettings;

        // With auto-award on, the button starts hidden; the multiplier branch below turns it back
        // on.
        m_claim.gameObject.SetActive(!settings.gemSettings.autoAwardGems);

        if (gemSettings.gemsEnabled)
        {
            // Saved count of completed levels since the last multiplier offer, defaulting to 0.
            int levelsWithoutGemmultiplier = Ellavio.GetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", 0, null);
            levelsWithoutGemmultiplier++; //a new level was completed 
            m_gemsWon.text = "+" + gemSettings.levelCompleteGems;

            // Example: with levelsBeforeGemMultiplier 3 and a saved 2, the count becomes 3, the
            // offer shows and 0 is saved. A saved 0 becomes 1 and is saved as 1.
            if (levelsWithoutGemmultiplier >= gemSettings.levelsBeforeGemMultiplier)
            {
                m_claim.gameObject.SetActive(true);
                m_claimText.text = Ellavio.GetLocalisedText("Gems.Claim") + " x" + VIDEO_MULTIPLIER;
                m_videoOffered = true;
                StartCoroutine(DisplayNoThanks()); //show no thanks button after a delay
                levelsWithoutGemmultiplier = 0; //reset the counter
            }
            else
            {
                m_claimText.text = Ellavio.GetLocalisedText("Gems.Claim");
                m_videoIcon.gameObject.SetActive(false);
            }

            Ellavio.SetInt("LEVELS_WITHOUT_GEM_MULTIPLIER", levelsWithoutGemmultiplier, null); //update the count

            m_claim.interactable = true;

            // OnClaimPressed goes to the animator only when no video is offered, so an offer
            // always leaves the player to choose the reward.
            if (gemSettings.autoAwardGems && !m_videoOffered) 
            {
                //only automatically award gems and play the animation if no multiplier is on offer
                m_animator.PlayAnimation(ANIM_YOUWININTRO, OnClaimPressed, 0f, false);
            }
            else
            {
                //animate without automatically awarding gems
                m_animator.PlayAnimation(ANIM_YOUWININTRO, null, 0f, false);
            }
            
            // Stored only when gems are enabled; the gemless branch hands the callback straight to
            // the animator instead.
            m_callback = callback;
        }
        else
        {
            m_claim.gameObject.SetActive(false);
            m_animator.PlayAnimation(ANIM_YOUWIN, callback, 0f, false);
        }
    }

    /// <summary>
    /// The gem claim video has been pressed
    /// </summary>
    public void OnVideoPressed()
    {
        // The ad result comes back through YAdsController.doubleRewards, which Update polls.
        if (m_videoOffered == true)
        {
            YAdsController.ShowVideo(2, "完成关卡,奖励翻倍", "");
        }
    }

    /// <summary>
    /// The standard claim has been pressed
    /// </summary>
    public void OnClaimPressed()
    {
        ClaimReward();
    }

    /// <summary>
    /// multiplier is 1 for the plain claim; the video paths pass VIDEO_MULTIPLIER.
    /// </summary>
    private void ClaimReward(int multiplier = 1)
    {
        // Make sure they can't claim more than once.
        if (m_rewardClaimed)
            return;


        // Set before granting anything, so a later path is dropped, such as a video result
        // arriving after a plain claim.
        m_rewardClaimed = true;
        m_claim.interactable = false;

        GameSettings.GameSettings settings = Ellavio.GetGameSettings();
        GameSettings.GameSettings.GemSettings gemSettings = settings.gemSettings;

        // Turn on the gem burst effect
        m_gemsEffect.gameObject.SetActive(true);

        // Get amount to reward
        int levelCompleteGems = gemSettings.levelCompleteGems * multiplier;
        // Example: 10 level gems times multiplier 5 adds 50 and shows +50.
        GemManager.Instance.AddGems(levelCompleteGems);

        m_gemsWon.text = "+" + levelCompleteGems;

        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.Gems, 0, true);
        StartCoroutine(DelayedCallback());

        Debug.Log(levelCompleteGems + "收到的钻石数量倍数为:" + multiplier);
    }

    /// <summary>
    /// Delayed callback
    /// </summary>
    IEnumerator DelayedCallback()
    {        
        yield return new WaitForSeconds(WAIT_TIME);
        // Relies on PlayLevelCompleteAnimation having stored a callback, which happens only in its
        // gems-enabled branch.
        m_callback();
    }

    private IEnumerator DisplayNoThanks()
    {
        GameSettings.GameSettings settings = Ellavio.GetGameSettings();
        // timeBeforeGemNoThanks is in milliseconds, so 2500 waits 2.5 seconds.
        yield return new WaitForSeconds(settings.gemSettings.timeBeforeGemNoThanks / 1000f);
        m_noThanks.gameObject.SetActive(true);
    }


    void Update()
    {
        // The flag is cleared even when the claim guard rejects the reward, so a late video result
        // is consumed without granting gems.
        if (YAdsController.doubleRewards)
        {
            m_claim.gameObject.SetActive(false);
            ClaimReward(VIDEO_MULTIPLIER);
            YAdsController.doubleRewards = false;
        }
    }

    private void RewardResult()
    {
        ClaimReward(VIDEO_MULTIPLIER);
    }

    /// <summary>
    /// Shows the no-thanks button and re-enables the claim button so the plain reward can still be
    /// taken.
    /// </summary>
    private void NoThanksPress()
    {
        m_noThanks.gameObject.SetActive(true);
        m_claim.gameObject.SetActive(true);
        m_claim.interactable = true;
    }

    /// <summary>
    /// Same multiplied claim as RewardResult, under the same once-only guard.
    /// </summary>
    private void StageRewardResult()
    {
        ClaimReward(VIDEO_MULTIPLIER);
    }

    private void StageNoThanksPress()
    {
        m_noThanks.gameObject.SetActive(true);
        m_claim.gameObject.SetActive(true);
        m_claim.interactable = true;
    }
}
