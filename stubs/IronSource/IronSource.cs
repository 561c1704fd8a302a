// Stand-in for the IronSource ad network SDK, an ad service that is not rebuilt here. Ads load at once and
// report ready; a shown ad opens, succeeds and closes at once (a rewarded one: opened, rewarded, closed); no
// placement is capped. Each ad shown is written to the log.
using System;
using UnityEngine;

public class IronSource
{
    private bool m_bannerShown;

    public static IronSource Agent { get; } = new IronSource();

    public void init()
    {
        Debug.Log("[ironsource] initialised");
    }

    public void setConsent(bool consent)
    {
        Debug.Log("[ironsource] consent " + consent);
    }

    public void onApplicationPause(bool paused)
    {
        Debug.Log("[ironsource] paused " + paused);
    }

    public void loadInterstitial()
    {
        IronSourceEvents.onInterstitialAdReadyEvent?.Invoke();
    }

    public bool isInterstitialReady()
    {
        return true;
    }

    public void showInterstitial(string placementName)
    {
        Debug.Log("[ironsource] interstitial shown: " + placementName);
        IronSourceEvents.onInterstitialAdOpenedEvent?.Invoke();
        IronSourceEvents.onInterstitialAdShowSucceededEvent?.Invoke();
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke(placementName);
    }

    public bool isRewardedVideoAvailable()
    {
        return true;
    }

    public void showRewardedVideo(string placementName)
    {
        Debug.Log("[ironsource] rewarded video shown: " + placementName);
        IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(placementName);
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }

    public void loadBanner()
    {
        Debug.Log("[ironsource] banner shown");
        m_bannerShown = true;
        IronSourceEvents.onBannerAdLoadedEvent?.Invoke();
    }

    public void destroyBanner()
    {
        if (m_bannerShown)
        {
            Debug.Log("[ironsource] banner destroyed");
            m_bannerShown = false;
        }
    }
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdReadyEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<string> onInterstitialAdClosedEvent;
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action<string> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action onBannerAdLoadedEvent;
}
