using System.Collections;
using KWAds;
using KWCore;
using KWCore.UI;
using KWMarket;
using Events = KWMarket.Events;
using UnityEngine;

/// <summary>
/// Button to buy ad removal. It is hidden once no-ads is owned and wiggles for WIGGLE_TIME seconds
/// whenever an interstitial shows.
/// </summary>
public class NoAdsButton : BaseBehaviour
{
    // Defines
    private const string SFX_CONFIRM = "AUDIO_SFX_CONFIRM";
    private const float WIGGLE_TIME = 3f;

    // Animations
    private const string ANIM_WIGGLE = "Wiggle";
    private const string ANIM_STATIC = "Static";

    // Public Serialized Editor Variables
    [SerializeField] private UIAnimator m_animator = null;

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Hook into all ad displays and play the wiggle animation when an interstitial shows
        KWAds.Ads.AdEvents.InterstitialAdShown += HandleInterstitialAdShown;

        // Hook into events so we can hide and show the button based on purchases     
        Events.MarketEvents.ProductsFetched += HandleProductsFetched;
        // Each subscription has a matching removal in OnDestroy. These events keep firing while
        // the object is inactive, which lets a hidden button update itself.
        Events.MarketEvents.ProductPurchased += HandlePurchased;

        // Just disable the game object, so the button doesn't appear whilst we initial check market purchases
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        bool purchased = Umbrella.Instance.Market.HasPurchasedNoAds();
        gameObject.SetActive(!purchased);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        KWAds.Ads.AdEvents.InterstitialAdShown -= HandleInterstitialAdShown;

        // Unhook the purchase events
        Events.MarketEvents.ProductsFetched -= HandleProductsFetched;
        Events.MarketEvents.ProductPurchased -= HandlePurchased;
    }

    /// <summary>
    /// Wiggle the button when an interstitial shows - this makes it more eyecatching
    /// </summary>
    private void HandleInterstitialAdShown(string location)
    {
        m_animator.PlayAnimation(ANIM_WIGGLE, null, 0f, false);
        // Every interstitial starts its own StopWiggle, so overlapping ones each switch to Static
        // WIGGLE_TIME seconds after their own start.
        StartCoroutine(StopWiggle());
    }

    /// <summary>
    /// After a period, tell the animator to stop wiggling
    /// </summary>
    private IEnumerator StopWiggle()
    {
        yield return new WaitForSeconds(WIGGLE_TIME);
        m_animator.PlayAnimation(ANIM_STATIC, null, 0f, false);
    }

    /// <summary>
    /// Handle a purchase of premium content
    /// </summary>
    private void HandlePurchased()
    {
        ConfigButton();
    }

    /// <summary>
    /// Purchase premium content to disable ads
    /// </summary>
    public void OnNoAdsPurchasePress()
    {
        Umbrella.Instance.Audio.PlaySFX(Umbrella.Instance.Audio.AudioSoundList.ButtonPositive, 0, true);

        // Reachability only says a network route may exist. With none, an info popup is shown and
        // nothing is bought.
        bool internetPossiblyAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if (!internetPossiblyAvailable)
        {
			// Show info which is shared amongst all platforms 
			Umbrella.Instance.Core.ShowPopUpInfo(null, null);
			return;
        }

        Umbrella.Instance.Analytics.SendEvent("no_ads_pressed");
        // Visibility is rechecked whatever the result, so a cancelled or failed purchase leaves
        // the button shown.
        Umbrella.Instance.Market.BuyNoAds((product, result) => { ConfigButton(); });
    }

    /// <summary>
    /// Configure button
    /// </summary>
    private void ConfigButton()
    {
        // Single visibility rule: hidden exactly when no-ads is owned.
        bool purchased = Umbrella.Instance.Market.HasPurchasedNoAds();
        gameObject.SetActive(!purchased);
    }

    /// <summary>
    /// HandleProductsFetched
    /// </summary>
    private void HandleProductsFetched()
    {
        ConfigButton();
    }
}
