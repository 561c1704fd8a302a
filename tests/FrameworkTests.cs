/*
 * Tests of the game's shared services: settings pop-ups on both screens, the frame-rate cap per
 * platform, the rating pop-ups and the rating manager's prefab lookup, Core's per-id storage,
 * localisation fallback and boot and session counts. They drive the game through GameTest's Boot,
 * Frame and Wait and read objects back with Find.
 */
using KWCore;
using KWCore.UI;
using KWRating.Interface;
using KWRating.Rating;
using KWRating.UI;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FrameworkTests : GameTest
{
    [Fact]
    public void J3_SettingsPopUp_OpensFromBothScreensButNotOnceTheLevelIsWon()
    {
        Boot(world: 1);
        Frame();
        Find<StartScreen>().OnSettingsPressed();
        Frame();
        Find<PopUpSettings>().Close();
        Find<StartScreen>().StartGame();
        Wait(0.2f);
        // StartGame followed by 0.2 seconds must leave no settings pop-up open.
        Assert.Null(Find<PopUpSettings>());

        Find<GameScreen>().OnSettingsPressed();
        Frame();
        Find<PopUpSettings>().Close();
        Frame();
        // Once the level is reported complete, the game screen's settings button must open
        // nothing.
        GameplayEvents.SendLevelComplete();
        Find<GameScreen>().OnSettingsPressed();
        Frame();
        Assert.Null(Find<PopUpSettings>());
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, 60)]
    [InlineData(RuntimePlatform.Android, -1)]
    public void J20_FrameRateCap_SixtyOnEveryPlatformButAndroid(RuntimePlatform platform, int frameRate)
    {
        // The platform is set before Boot so the start-up code reads it; on Android the cap must
        // stay at -1.
        Application.platform = platform;
        Boot();
        Assert.Equal(frameRate, Application.targetFrameRate);
    }

    [Fact]
    public void J22_RatingPopUps_NotNowClosesAndRatePopUpHidesAtStart()
    {
        RatePopUp rate = new GameObject().AddComponent<RatePopUp>();
        rate.OnNotNowPressed();
        RatingPopUp rating = new GameObject().AddComponent<RatingPopUp>();
        rating.OnNotNowPressed();
        Frame();
        // Assert.False goes through Object's bool operator, which is false once an object is
        // destroyed. One frame after Not Now must destroy both pop-ups.
        Assert.False(rate);
        Assert.False(rating);
        Assert.Contains("[audio] ButtonNegative", Log);

        RatePopUp hidden = new GameObject().AddComponent<RatePopUp>();
        // A RatePopUp left alone must be gone after two frames.
        Frame();
        Frame();
        Assert.False(hidden);

        RatingsManager manager = new RatingsManager();
        RatingInterface first = new GameObject().AddComponent<RatingInterface>();
        RatingInterface latest = new GameObject().AddComponent<RatingInterface>();
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Popups/PopUpSettings");
        // Only the second interface gets the prefab, set by reflection. After two Initialise calls
        // the delegate kept must be the latest one.
        typeof(RatingInterface).GetField("m_prefabRatingPopUp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(latest, prefab);
        manager.Initialise(first);
        manager.Initialise(latest);
        RatingsManager.IDelegate kept = (RatingsManager.IDelegate)typeof(RatingsManager).GetField("m_delegate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
        Assert.Same(prefab, kept.GetRatingPrefabObject());
    }

    [Fact]
    public void CoreStorage_KeepsAValuePerIdAndLocalisationFallsBackToTheKey()
    {
        CoreManager core = Umbrella.Instance.Core;
        core.SetInt("count", 1, "a");
        core.SetInt("count", 2, null);
        // Values are stored per id: "a" and null hold 1 and 2, and the unknown id "b" gives back
        // the default 7.
        Assert.Equal(1, core.GetInt("count", 0, "a"));
        Assert.Equal(2, core.GetInt("count", 0, null));
        Assert.Equal(7, core.GetInt("count", 7, "b"));

        Assert.Equal("Level {0}", Umbrella.Instance.Localisation.GetLocalisedString("Generic.Level"));
        // A key with no text comes back unchanged.
        Assert.Equal("Missing.Key", Umbrella.Instance.Localisation.GetLocalisedString("Missing.Key"));
    }

    [Fact]
    public void UseStats_ABootCountsOneOfEachAndAResumeOneSession()
    {
        Boot(world: 1);
        Frame();
        Engine.ApplicationPause(true);
        // A pause and resume adds a session but not a boot, so the counts must be 1 boot and 2
        // sessions.
        Engine.ApplicationPause(false);
        Assert.Equal(1, Umbrella.Instance.Core.GetUseStats().GetNumberOfBoots());
        Assert.Equal(2, Umbrella.Instance.Core.GetUseStats().GetNumberOfSessions());
    }
}
