/*
 * Defines the calls an ads manager makes on a provider and the callbacks a provider raises back.
 * The callbacks are public static delegate fields, not events, so any code can invoke or replace
 * them, and assigning with = rather than += drops the earlier subscribers. A subclass overrides
 * the virtual calls its network supports; any call it leaves keeps the default here, which does
 * nothing or answers false.
 */
using System;
using KWAds.AdEventsHandling;
using UnityEngine;

namespace KWAds.Ads
{
	/// <summary>
	/// The provider of no network: nothing is ready and nothing is shown. A provider for a network overrides
	/// the calls and raises the events, which are static fields so that subclasses can raise them.
	/// </summary>
	public class AdsProviderBase
	{
		/// <summary>
		/// Shared by every provider instance: a handler added here hears the callback from
		/// whichever subclass raises it.
		/// </summary>
		public static Action OnInterstitialAdReadyEvent;
		public static Action<string> OnInterstitialAdLoadFailedEvent;
		public static Action OnInterstitialAdShowSucceededEvent;
		public static Action<string> OnInterstitialAdShowFailedEvent;
		public static Action OnInterstitialAdClickedEvent;
		public static Action OnInterstitialAdOpenedEvent;
		public static Action<string> OnInterstitialAdClosedEvent;
		public static Action OnBannerAdLoadedEvent;
		public static Action<string> OnBannerAdLoadFailedEvent;
		public static Action OnBannerAdClickedEvent;
		public static Action OnBannerAdScreenPresentedEvent;
		public static Action OnBannerAdScreenDismissedEvent;
		public static Action OnBannerAdLeftApplicationEvent;
		public static Action OnRewardedVideoAdOpenedEvent;
		public static Action<bool> OnRewardedVideoAvailabilityChangedEvent;
		public static Action OnRewardedVideoAdStartedEvent;
		public static Action OnRewardedVideoAdEndedEvent;
		public static Action<AdPlacement> OnRewardedVideoAdRewardedEvent;
		public static Action<int, string> OnRewardedVideoAdShowFailedEvent;
		public static Action<AdPlacement> OnRewardedVideoAdClickedEvent;
		public static Action OnRewardedVideoAdClosedEvent;
		public static Action OnPlayableVideoAdStartedEvent;
		public static Action OnPlayableVideoAdClosedEvent;
		public static Action<AdPlacement> OnPlayableVideoAdRewardedEvent;
		public static Action<AdPlacement> OnPlayableVideoAdClickedEvent;
		public static Action<int, string> OnPlayableVideoAdShowFailedEvent;

		/// <summary>
		/// Public flags, false unless set, one each for interstitial, banner, reward and playable
		/// ads.
		/// </summary>
		public bool DealInterstial;
		public bool DealBanners;
		public bool DealRewards;
		public bool DealPlayable;

		/// <summary>
		/// The base ignores the GameObject; a subclass may use it when it starts up.
		/// </summary>
		public virtual void Init(GameObject gameObject)
		{
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDisable()
		{
		}

		public virtual void OnApplicationPause(bool isPaused)
		{
		}

		public virtual void SetConsent(bool consented)
		{
		}

		public virtual void LoadInterstitial()
		{
		}

		public virtual bool IsInterstitialReady()
		{
			return false;
		}

		/// <summary>
		/// The base never reports a location as capped, whatever location is passed.
		/// </summary>
		public virtual bool IsInterstitialPlacementCapped(string location)
		{
			return false;
		}

		public virtual void ShowInterstitial(string location)
		{
		}

		/// <summary>
		/// The location lets a subclass answer per placement; the base answers false for any
		/// location.
		/// </summary>
		public virtual bool IsRewardedVideoAvailable(string location)
		{
			return false;
		}

		public virtual bool IsPlayableVideoAvailable(string location)
		{
			return false;
		}

		public virtual void ShowRewardedVideo(string location)
		{
		}

		public virtual void LoadBanner()
		{
		}

		public virtual void SetBannerPosition(AdsManager.BannerPosition position)
		{
		}

		public virtual void DestroyBanner()
		{
		}
	}
}
