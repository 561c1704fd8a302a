/*
 * Tests of the ads code run through the GameTest harness: Boot starts the game, Frame and Wait
 * advance game time, Log holds the lines written by the fake networks and analytics, and Count
 * tallies matching lines. Serve hands an EmptyNetwork to the ads code under a provider field name,
 * and the static AdsProviderBase event methods play the part of network callbacks. Each test takes
 * one frame before using Ads. Checks that must see a callback, event or log line come after the
 * step that produces it, because each result is read at once after that step.
 */
using System.Collections.Generic;
using Billing;
using KWAds.AdEventsHandling;
using KWAds.Ads;
using KWCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static KWAds.Ads.AdsManager.VideoResult;

public class AdsTests : GameTest
{
    /// <summary>
    /// A network with nothing loaded, counting the banner loads asked of it.
    /// </summary>
    private class EmptyNetwork : AdsProviderBase
    {
        /// <summary>
        /// Raised only by the LoadBanner override, so SecondsUntilALoad can see when the ads code
        /// asks for a new banner.
        /// </summary>
        public int bannerLoads;
        /// <summary>
        /// Returned for every location, so setting it makes every interstitial placement count as
        /// capped.
        /// </summary>
        public bool capped;

        public override bool IsInterstitialPlacementCapped(string location)
        {
            return capped;
        }

        public override void LoadBanner()
        {
            bannerLoads++;
        }
    }

    [Fact]
    public void J6_SkipStage_TheRewardedVideoMovesToTheNextStage()
    {
        // After 5.2 seconds of level 2 the skip button must be showing; the rewarded video then
        // moves on to the Boss1 scene, whose analytics line reports level_id=3 with level_type
        // boss.
        Boot(level: 2);
        Wait(5.2f);
        Assert.True(View("GameScreen/m_skipLevelButton").activeSelf);
        Find<GameScreen>().SkipButtonPressed();
        Frame();
        Assert.Contains("[android] rewarded video 1", Log);
        Assert.Equal("Boss1", SceneManager.GetActiveScene().name);
        Assert.False(View("GameScreen/m_skipLevelButton").activeSelf);
        Assert.Contains("Analytics: skip_level world_id=0, level_id=3, level_type=boss", Log);
        Assert.False(YAdsController.skipLevel);
    }

    [Fact]
    public void J16_Interstitial_ShownThenTheCallbackOnClose()
    {
        string shownAt = null;
        AdEvents.InterstitialAdShown += location => shownAt = location;
        Frame();
        bool finished = false;
        // The close callback and the shown event both have to have run before
        // TryToShowInterstitial returns, because finished and shownAt are checked right after it.
        Assert.True(Ads.TryToShowInterstitial("interstitial_end_level", () => finished = true));
        Assert.True(finished);
        Assert.Equal("interstitial_end_level", shownAt);
        Assert.Contains("Analytics: ad_interstitial_closed location=interstitial_end_level", Log);
        // The count of watched interstitials is stored through Core under a null id.
        Assert.Equal(1, Umbrella.Instance.Core.GetInt("interstitials_watched", 0, null));
    }

    [Fact]
    public void Interstitial_RefusalsCallBackAtOnce_OnlyAnAllowedOneCountsAsNotLoaded()
    {
        Frame();
        int callbacks = 0;
        bool nestedShown = true;
        // The first call shows the ad, and it is the only "interstitial shown" line counted later.
        // Inside its close callback a second request is refused.
        Ads.TryToShowInterstitial("interstitial_retry", () =>
        {
            callbacks++;
            nestedShown = Ads.TryToShowInterstitial("interstitial_retry", () => callbacks += 10);
        });
        Assert.False(nestedShown);
        Assert.False(Ads.TryToShowInterstitial("main_menu", () => callbacks++));
        Ads.GiveFreeNoAdsTime(60000);
        Assert.False(Ads.TryToShowInterstitial("interstitial_retry", () => callbacks++));
        // 3 is the outer callback plus the main_menu and free-time refusals. This means the
        // callback of the nested call (+10) must never run.
        Assert.Equal(3, callbacks);
        Assert.DoesNotContain("ad_interstitial_not_loaded", Log);

        Ads.SetFreeNoAdsTime(0);
        Serve("m_interstitialAdsProvider", new EmptyNetwork());
        // With the free time cleared and a network that has nothing loaded, the refusal still
        // calls back (4) and is the only one here that logs ad_interstitial_not_loaded.
        Assert.False(Ads.TryToShowInterstitial("interstitial_retry", () => callbacks++));
        Assert.Equal(4, callbacks);
        Assert.Contains("Analytics: ad_interstitial_not_loaded location=interstitial_retry", Log);
        Assert.Equal(1, Count("interstitial shown"));

        Serve("m_interstitialAdsProvider", new EmptyNetwork { capped = true });
        // A capped placement is refused without calling back, so callbacks stays at 4.
        Assert.False(Ads.TryToShowInterstitial("interstitial_retry", () => callbacks++));
        Assert.Equal(4, callbacks);
    }

    [Fact]
    public void J17_RewardedVideo_FinishedReachesTheCallbackAndTheAdEvents()
    {
        string shownAt = null;
        AdEvents.RewardAdShown += location => shownAt = location;
        Frame();
        List<AdsManager.VideoResult> results = new List<AdsManager.VideoResult>();
        Ads.ShowUserRequestedAd("reward_level_complete", results.Add);
        Assert.Equal(new[] { Finished }, results);
        Assert.Equal("reward_level_complete", shownAt);
        Assert.Contains("Analytics: ad_reward_rewarded location=reward_level_complete", Log);
        // The result list must hold a single Finished, and AdStarted must be false again once the
        // reward callback has run.
        Assert.False(Ads.AdStarted);
    }

    [Fact]
    public void RewardedVideo_ClosedUnrewardedIsSkippedAfterTwoSeconds_FailuresByErrorCode()
    {
        string skippedAt = null;
        AdEvents.RewardAdSkipped += location => skippedAt = location;
        Frame();
        Serve("m_rewardAdsProvider", new EmptyNetwork());
        List<AdsManager.VideoResult> results = new List<AdsManager.VideoResult>();
        Ads.ShowUserRequestedAd("reward", results.Add);
        // A close with no reward before it gives no result at once. Skipped must arrive after 1.9
        // seconds and by 2.1 seconds.
        AdsProviderBase.OnRewardedVideoAdClosedEvent();
        Wait(1.9f);
        Assert.Empty(results);
        Wait(0.2f);
        Assert.Equal("reward", skippedAt);
        Assert.False(Ads.AdStarted);

        Ads.ShowUserRequestedAd("reward", results.Add);
        // Error code 520 maps to FailedNoInternet and code 1 to plain Failed. The analytics
        // message joins code and text with no separator, as in "520no internet".
        AdsProviderBase.OnRewardedVideoAdShowFailedEvent(520, "no internet");
        Ads.ShowUserRequestedAd("reward", results.Add);
        AdsProviderBase.OnRewardedVideoAdShowFailedEvent(1, "no fill");
        Assert.Equal(new[] { Skipped, FailedNoInternet, Failed }, results);
        Assert.Contains("Analytics: ad_reward_failed location=reward, message=520no internet", Log);
    }

    [Fact]
    public void PlayableAd_FinishesOnlyWhenRewardedBeforeClosing()
    {
        Frame();
        List<AdsManager.VideoResult> results = new List<AdsManager.VideoResult>();
        // A rewarded event before the close gives Finished, a close alone gives Failed, and a show
        // failure with code 520 gives FailedNoInternet.
        Ads.ShowPlayableAd(results.Add, "playable");
        AdsProviderBase.OnPlayableVideoAdRewardedEvent(new AdPlacement("playable"));
        AdsProviderBase.OnPlayableVideoAdClosedEvent();
        Ads.ShowPlayableAd(results.Add, "playable");
        AdsProviderBase.OnPlayableVideoAdClosedEvent();
        Ads.ShowPlayableAd(results.Add, "playable");
        AdsProviderBase.OnPlayableVideoAdShowFailedEvent(520, "no internet");
        Assert.Equal(new[] { Finished, Failed, FailedNoInternet }, results);
    }

    [Fact]
    public void J18_Banners_FirstLoadAfterFiveSeconds_FreeTimeAddsUpHidesThemAndExpires()
    {
        Frame();
        Ads.EnableBannerAds(true);
        // The first banner must not show by 4.9 seconds and must show by 5.1 seconds.
        Wait(4.9f);
        Assert.Equal(0, Count("[ironsource] banner shown"));
        Wait(0.2f);
        Assert.Equal(1, Count("[ironsource] banner shown"));

        // Two grants of 60000 add up to 120 seconds, and the first grant destroys the showing
        // banner. The free time must still hold at 119 s and be gone at 121 s, when the banner
        // shows again.
        Ads.GiveFreeNoAdsTime(60000);
        Ads.GiveFreeNoAdsTime(60000);
        Assert.Equal(1, Count("[ironsource] banner destroyed"));
        Wait(119f);
        Assert.True(Ads.DoesUserHaveFreeAdTime());
        Wait(2f);
        Assert.False(Ads.DoesUserHaveFreeAdTime());
        Assert.Equal(2, Count("[ironsource] banner shown"));

        // After the 1000 grant has run out during the 60-second wait, a new 60000 grant must still
        // last past 30 seconds.
        Ads.GiveFreeNoAdsTime(1000);
        Wait(60f);
        Ads.GiveFreeNoAdsTime(60000);
        Wait(30f);
        Assert.True(Ads.DoesUserHaveFreeAdTime());
    }

    [Fact]
    public void Banners_EachFailedLoadRetriesAfterTwiceTheWaitBefore()
    {
        Frame();
        EmptyNetwork network = new EmptyNetwork();
        Serve("m_bannerAdsProvider", network);
        Ads.EnableBannerAds(true);
        // The first load is timed from EnableBannerAds and should take 5 seconds. The later loads
        // are timed from each failure event, and each wait must be twice the one before.
        float first = SecondsUntilALoad(network);
        Wait(1f);
        AdsProviderBase.OnBannerAdLoadFailedEvent("no fill");
        float second = SecondsUntilALoad(network);
        AdsProviderBase.OnBannerAdLoadFailedEvent("no fill");
        float third = SecondsUntilALoad(network);
        Assert.Equal(5.0, first, 0.1);
        Assert.Equal(2.0 * second, third, 0.1);
    }

    /// <summary>
    /// Steps single frames until LoadBanner has been called again and returns the game time that
    /// passed. If no load ever comes, the loop never ends.
    /// </summary>
    private static float SecondsUntilALoad(EmptyNetwork network)
    {
        int loads = network.bannerLoads;
        float start = Time.time;
        while (network.bannerLoads == loads)
        {
            Frame();
        }
        return Time.time - start;
    }

    [Fact]
    public void J19_AdsLifecycle_ReachesEachProviderOnce_ANoAdsPurchaseEndsAdsAndTheBanner()
    {
        Frame();
        // Consent and pause must reach the network exactly once each, as the single log lines
        // show.
        Ads.SetConsent(true);
        Engine.ApplicationPause(true);
        Assert.Equal(1, Count("[ironsource] consent True"));
        Assert.Equal(1, Count("[ironsource] paused True"));

        Ads.EnableBannerAds(true);
        Wait(5.1f);
        // The paid answer is set before BuyNoAds. One frame later ads are off and the banner is
        // destroyed. A refused interstitial still calls back, and a second OnPurchasedNoAds leaves
        // ads off.
        BillingStore.AnswerPaid(true);
        Umbrella.Instance.Market.BuyNoAds((product, result) => { });
        Frame();
        Assert.False(Ads.GetAdsEnabled());
        Assert.Contains("[ironsource] banner destroyed", Log);
        bool finished = false;
        Assert.False(Ads.TryToShowInterstitial("interstitial_retry", () => finished = true));
        Assert.True(finished);
        Ads.OnPurchasedNoAds();
        Assert.False(Ads.GetAdsEnabled());
    }
}
