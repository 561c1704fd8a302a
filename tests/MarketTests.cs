/*
 * Tests the no-ads, VIP subscription and special offer buttons and pop-ups, the objects that
 * follow the no-ads purchase, and the fan-out of server events. BillingStore.AnswerPaid decides
 * whether the store reports a purchase as paid, and internet reachability forces the offline
 * branch. Purchase tests repeat one pattern: an unpaid press logs the store's answer and leaves
 * the UI as it was, an offline press opens the info pop-up, and a paid press changes the UI after
 * one frame. Reachability is set back after each offline step, before the paid step.
 */
using System.Reflection;
using Billing;
using KWCore;
using KWCore.UI;
using KWMarket.Market;
using KWMarket.UI;
using KWServer.Events;
using KWServer.Requests;
using UnityEngine;
using Xunit;

public class MarketTests : GameTest
{
    private static ProductManager Market => Umbrella.Instance.Market;

    [Fact]
    public void J12_NoAdsButton_UnpaidKeepsIt_OfflineShowsInfo_PaidHidesIt()
    {
        Boot(world: 1);
        Frame();
        Assert.True(View("StartScreen/NoAdsButton").activeSelf);
        Find<NoAdsButton>().OnNoAdsPurchasePress();
        Frame();
        Assert.Contains("[store] no_ads unpaid", Log);
        Assert.True(View("StartScreen/NoAdsButton").activeSelf);

        Application.internetReachability = NetworkReachability.NotReachable;
        Find<NoAdsButton>().OnNoAdsPurchasePress();
        Assert.NotNull(Find<PopUpInfo>());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        BillingStore.AnswerPaid(true);
        Find<NoAdsButton>().OnNoAdsPurchasePress();
        Frame();
        Assert.False(View("StartScreen/NoAdsButton").activeSelf);
        // The purchase also shows in the product manager, not only in the button being hidden.
        Assert.True(Market.HasPurchasedNoAds());
    }

    [Fact]
    public void NoAdsButton_WigglesForThreeSecondsOnEachInterstitial()
    {
        Boot(world: 1);
        Frame();
        Animator animator = View("StartScreen/NoAdsButton/m_animator").GetComponent<Animator>();
        // An interstitial request is enough to start the wiggle; it still plays at 2.9 s and is
        // back to Static at 3.1 s.
        Umbrella.Instance.Ads.TryToShowInterstitial("interstitial_retry");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Wiggle"));
        Wait(2.9f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Wiggle"));
        Wait(0.2f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Static"));
    }

    [Fact]
    public void J13_NoAdsControlledObjects_FollowOwnershipInvertedByTheirFlag()
    {
        Boot();
        Wait(0.2f);
        GameObject badge = View("GameScreen/NoAdsBadge");
        // Built outside the view, with its private flag set through reflection: without the
        // purchase the badge is off and this object on, and after buying the two swap.
        PurchasedNoAdsControlsActive inverted = new GameObject("Inverted").AddComponent<PurchasedNoAdsControlsActive>();
        typeof(PurchasedNoAdsControlsActive).GetField("m_noAdsWillTurnOff", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(inverted, true);
        Frame();
        Assert.False(badge.activeSelf);
        Assert.True(inverted.gameObject.activeSelf);

        BillingStore.AnswerPaid(true);
        // Bought on the manager directly with an empty callback; the test only checks the objects
        // one frame later.
        Market.BuyNoAds((product, result) => { });
        Frame();
        Assert.True(badge.activeSelf);
        Assert.False(inverted.gameObject.activeSelf);
    }

    [Fact]
    public void J14_VIPButton_ShownUntilSubscribed_APressOpensTheSubscriptionPopUp()
    {
        Boot(world: 1);
        Frame();
        Assert.True(View("StartScreen/SubscriptionButton/m_vipButton").activeSelf);
        // The subscription pop-up is open after boot; closing it and rebuilding the start screen
        // shows the VIP button is still there while unsubscribed.
        Find<SubscriptionPopUp>().Close();
        GameScreenManager.ReplaceScreen(GameScreenManager.ScreenID.START_SCREEN, false);
        Frame();
        Assert.True(View("StartScreen/SubscriptionButton/m_vipButton").activeSelf);
        Find<SubscriptionButton>().OnVIPPressed();
        Assert.NotNull(Find<SubscriptionPopUp>());
        Assert.Contains("Analytics: subscription_popup_shown", Log);

        BillingStore.AnswerPaid(true);
        // After a paid weekly subscription the VIP button hides and the user-requested full-screen
        // pop-up is no longer offered.
        Market.BuyProduct(Market.GetProductWithCode("vip_weekly"), (product, result) => { });
        Frame();
        Assert.False(View("StartScreen/SubscriptionButton/m_vipButton").activeSelf);
        Assert.False(Market.ShowUserRequestedSubscriptionFullScreenPopUp());
    }

    [Fact]
    public void VIPButton_DisabledSubscriptionsShowNothing()
    {
        // With subscriptions off before Boot, the button is hidden, and a press opens no pop-up
        // and logs nothing.
        Settings.subscriptionSettings.enabled = false;
        Boot(world: 1);
        Frame();
        Assert.False(View("StartScreen/SubscriptionButton/m_vipButton").activeSelf);
        Find<SubscriptionButton>().OnVIPPressed();
        Assert.Null(Find<SubscriptionPopUp>());
        Assert.DoesNotContain("subscription_popup_shown", Log);
    }

    [Fact]
    public void J15_SpecialOffer_ShownAtHome_UnpaidStaysOpen_OfflineInfo_PaidCloses()
    {
        Boot(world: 1);
        Frame();
        Assert.Equal("Special Offer", Text("SpecialOfferPopup/m_titleText"));
        Assert.Equal("$4.99", Text("SpecialOfferPopup/m_offerText"));
        Assert.Equal("Was", Text("SpecialOfferPopup/m_offerDescriptorText"));
        Assert.Equal("Now $2.99", Text("SpecialOfferPopup/m_cbaButtonText"));
        // Read through the core by key and offer id; the first showing at home gives 1.
        Assert.Equal(1, Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, "offer_no_ads"));

        Find<SpecialOfferPopup>().OnCTAPressed();
        Frame();
        Assert.Contains("[store] no_ads unpaid", Log);
        Assert.NotNull(Find<SpecialOfferPopup>());

        Application.internetReachability = NetworkReachability.NotReachable;
        Find<SpecialOfferPopup>().OnCTAPressed();
        Assert.NotNull(Find<PopUpInfo>());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        BillingStore.AnswerPaid(true);
        Find<SpecialOfferPopup>().OnCTAPressed();
        Frame();
        Assert.Null(Find<SpecialOfferPopup>());
        Assert.True(Market.HasPurchasedNoAds());
    }

    [Fact]
    public void SpecialOffer_StopsAtItsRepeatLimit_HidesTheOldPriceWithoutAnOldProduct()
    {
        // The same count stored as one preference key; at 3 the home pop-up does not open at boot.
        PlayerPrefs.SetInt("repeat_shown_count_offer_no_ads", 3);
        Boot(world: 1);
        Frame();
        Assert.Null(Find<SpecialOfferPopup>());

        // With an empty old product code, the direct call still opens the pop-up but hides the old
        // price and its label, and the count goes from 3 to 4.
        Settings.specialOffers[0].oldProductCode = "";
        Market.TryToShowSpecialOfferAtLocation("home", false);
        Assert.False(View("SpecialOfferPopup/m_offerText").activeSelf);
        Assert.False(View("SpecialOfferPopup/m_offerDescriptorText").activeSelf);
        Assert.Equal(4, Umbrella.Instance.Core.GetInt("repeat_shown_count", 0, "offer_no_ads"));
    }

    [Fact]
    public void J21_ServerEvents_EveryListenerGetsTheEventAndThePlayer()
    {
        Player player = new Player();
        Player first = null;
        Player second = null;
        int basics = 0;
        // Both NewPlayer listeners receive the same instance, and each no-argument event adds 1,
        // so basics ends at 2.
        ServerEvents.NewPlayer += p => first = p;
        ServerEvents.NewPlayer += p => second = p;
        ServerEvents.PlayableAdShown += () => basics++;
        ServerEvents.ServerRecievedCountryCode += () => basics++;
        ServerEvents.SendNewPlayerEvent(player);
        ServerEvents.SendPlayableAdShownEvent();
        ServerEvents.SendServerRecievedCountryCodeEvent();
        Assert.Same(player, first);
        Assert.Same(player, second);
        Assert.Equal(2, basics);
    }
}
