/*
 * Connects the IronSource SDK to the base provider. Init subscribes forwarders to the SDK's static
 * callbacks, each raising the matching base delegate, and then starts the SDK; the other overrides
 * pass straight to IronSource.Agent. The calls it does not override, such as the banner position
 * and the playable check, keep the base defaults.
 */
using KWAds.AdEventsHandling;
using UnityEngine;

namespace KWAds.Ads
{
	/// <summary>
	/// Hands each call to the IronSource SDK and raises the base events from the SDK's callbacks.
	/// </summary>
	public class AdsProviderIronSource : AdsProviderBase
	{
		public override void Init(GameObject gameObject)
		{
			// Each lambda reads the base delegate when the SDK fires, not when it subscribes, so
			// handlers added after Init still receive the callback; each further Init call adds
			// another set of forwarders.
			IronSourceEvents.onInterstitialAdReadyEvent += () => OnInterstitialAdReadyEvent?.Invoke();
			IronSourceEvents.onInterstitialAdOpenedEvent += () => OnInterstitialAdOpenedEvent?.Invoke();
			IronSourceEvents.onInterstitialAdShowSucceededEvent += () => OnInterstitialAdShowSucceededEvent?.Invoke();
			IronSourceEvents.onInterstitialAdClosedEvent += placement => OnInterstitialAdClosedEvent?.Invoke(placement);
			IronSourceEvents.onRewardedVideoAdOpenedEvent += () => OnRewardedVideoAdOpenedEvent?.Invoke();
			// The SDK's placement argument is wrapped in a new AdPlacement, so base subscribers
			// get an object rather than the raw value.
			IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => OnRewardedVideoAdRewardedEvent?.Invoke(new AdPlacement(placement));
			IronSourceEvents.onRewardedVideoAdClosedEvent += () => OnRewardedVideoAdClosedEvent?.Invoke();
			IronSourceEvents.onBannerAdLoadedEvent += () => OnBannerAdLoadedEvent?.Invoke();

			// The forwarders are in place before init, so every callback the SDK raises from init
			// onward reaches the base delegates.
			IronSource.Agent.init();
		}

		public override void OnApplicationPause(bool isPaused)
		{
			IronSource.Agent.onApplicationPause(isPaused);
		}

		public override void SetConsent(bool consented)
		{
			IronSource.Agent.setConsent(consented);
		}

		public override void LoadInterstitial()
		{
			IronSource.Agent.loadInterstitial();
		}

		public override bool IsInterstitialReady()
		{
			return IronSource.Agent.isInterstitialReady();
		}

		public override void ShowInterstitial(string location)
		{
			IronSource.Agent.showInterstitial(location);
		}

		public override bool IsRewardedVideoAvailable(string location)
		{
			// The SDK query takes no placement, so the location is ignored and every location gets
			// the same answer.
			return IronSource.Agent.isRewardedVideoAvailable();
		}

		public override void ShowRewardedVideo(string location)
		{
			IronSource.Agent.showRewardedVideo(location);
		}

		public override void LoadBanner()
		{
			IronSource.Agent.loadBanner();
		}

		public override void DestroyBanner()
		{
			IronSource.Agent.destroyBanner();
		}
	}
}
