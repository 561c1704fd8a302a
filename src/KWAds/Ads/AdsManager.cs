/*
 * Routes game requests to show interstitial, banner, rewarded and playable ads to one provider
 * object per ad kind, chosen from game settings. It turns the providers' static events into caller
 * callbacks, analytics events and AdEvents notifications. Initialise must run before any load or
 * show method, because it creates the can-show checker and the providers those methods use. Shared
 * state tracks whether an ad is on screen, whether ads are enabled after the no-ads purchase
 * check, and a free no-ads window in epoch milliseconds that holds back interstitials and banners.
 * Banner loading is a self-rescheduling loop that alternates between a cross-promotion banner and
 * the provider banner, with growing retry waits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KWAds.Ads;
using KWAds.Utils;
using KWGameSettings.GameSettings;
using KWGDPR.GDPR;
using KWCore.Utils;
using KWCore;
using KWMarket.Events;
using KWAds.AdEventsHandling;
using KWCrossPromotion.CrossPromotion;
using KWAnalytics.Analytics;

namespace KWAds.Ads
{
	public class AdsManager : MonoBehaviour
	{
		private const string IRONSOURCE_NAME = "IronSource";
		private const string MOPUB_NAME = "MoPub";
		private const string APPONBOARD_NAME = "AppOnBoard";

		#region Enums

		/// <summary>
		/// Passed to rewarded and playable callbacks; FailedNoInternet is chosen only when the
		/// provider's show-failed error code equals ERROR_CODE_NO_INTERNET.
		/// </summary>
		public enum VideoResult
		{
			Failed,
			FailedNoInternet,
			Skipped,
			Finished
		}

		/// <summary>
		/// The values start at 1 and are passed unchanged to the banner provider's
		/// SetBannerPosition.
		/// </summary>
		public enum BannerPosition
		{
			TOP = 1,
			BOTTOM = 2
		}

		#endregion

		#region Private Variables

		#region Providers
		private AdsProviderBase m_interstitialAdsProvider;
		private AdsProviderBase m_rewardAdsProvider;
		private AdsProviderBase m_bannerAdsProvider;
		private AdsProviderBase m_playableAdsProvider;

		/// <summary>
		/// Holds each distinct provider object once, so a provider that serves several ad kinds
		/// gets Init, enable, disable, pause and consent calls only once.
		/// </summary>
		List<AdsProviderBase> m_allProviders = new List<AdsProviderBase>();
		#endregion

		#region Test Variables
		private bool m_adsEnabled = true;

		/// <summary>
		/// Seconds to wait after a rewarded ad closes without a reward before reporting it as
		/// skipped.
		/// </summary>
		private const float REWARD_FAILED_WAIT = 2f;

		private bool m_firstTimeBannerInit = true;
		/// <summary>
		/// Starts at AD_RELOAD_WAIT_TIME and doubles after each WaitLoadBanner pass (5, 10, 20, 40
		/// seconds...); BannerAdLoadedEvent resets it to 5.
		/// </summary>
		private float m_adReloadTime = AD_RELOAD_WAIT_TIME;
		private const float AD_RELOAD_WAIT_TIME = 5f;
		#endregion

		#region Error Codes
		private const int ERROR_CODE_NO_INTERNET = 520;
		#endregion

		/// <summary>
		/// Cached so that every ad kind whose configured name matches IRONSOURCE_NAME shares this
		/// one instance.
		/// </summary>
		private AdsProviderIronSource m_ironsourceProvider;
		private AdsProviderBase m_baseProvider;
		private Action<VideoResult> m_userRequestedVideoCallback;
		private Action<VideoResult> m_playableAdVideoCallback;
		/// <summary>
		/// Non-null while a provider interstitial is in progress; TryToShowInterstitial refuses to
		/// start another until CallInterstitialCallback clears it.
		/// </summary>
		private Action m_interstitialCallback;
		private bool m_wasAudioEnabled;
		private bool m_adStarted;
		private string m_currentInterstitialLocation;
		private bool m_bannerAdsEnabled;
		/// <summary>
		/// m_rewardAdRewarded and m_rewardAdClosed record which of the two rewarded events came
		/// first, because the provider may send close and reward in either order.
		/// </summary>
		private bool m_rewardAdRewarded;
		private bool m_playableAdRewarded;
		private bool m_rewardAdClosed;
		private string m_currentAdRewardLocation;
		private string m_currentPlayableAdLocation;
		/// <summary>
		/// End of the free no-ads window in epoch milliseconds; 0 or less means no window.
		/// </summary>
		private long m_freeNoAdsEndTime = 0;
		/// <summary>
		/// Set once LoadBanner has dispatched a banner or cross-promotion request, so later
		/// LoadBanner calls do nothing until a success, failure or destroy path clears it.
		/// </summary>
		private bool m_bannerLoadingOrShowing = false;
		private bool m_bannerLoaded = false;
		/// <summary>
		/// Handle to the pending skip wait, kept so ShowUserRequestedAd can stop it before a new
		/// rewarded ad begins.
		/// </summary>
		private IEnumerator m_skippedWaitCoroutine;
		private IEnumerator m_waitLoadBannerCoroutine;
		private AdsCheckCanShow m_adsCheckCanShow;
		/// <summary>
		/// Set by the banner countdown so the next LoadBanner pass re-checks cross-promotion even
		/// though a banner is already showing.
		/// </summary>
		private bool m_forceCheckForCrossPromoCounter;
		private Coroutine m_bannerCountDownTimerCoroutine;
		private CrossPromotionDisplay m_crossPromotionCheckCanShow;
		private GDPRManager m_gdprManager;
		#endregion

		#region MonoBehaviour

		public bool AdStarted { get { return m_adStarted; } }

		public void SetCrossPromotionDisplay(CrossPromotionDisplay crossPromotionDisplay)
		{
			m_crossPromotionCheckCanShow = crossPromotionDisplay;
		}

		public void SetGDPRManager(GDPRManager gdprManager)
		{
			m_gdprManager = gdprManager;

			// The GDPR manager may be set before or after Initialise. When it is set before,
			// Initialise hands it to its new checker.
			if (m_adsCheckCanShow != null)
			{
				m_adsCheckCanShow.SetGDPRManager(m_gdprManager);
			}
		}

		/// <summary>
		/// The checker must exist before the providers start raising events. The provider events
		/// are static on AdsProviderBase, so these handlers receive events from every provider
		/// object, whichever ad kind it serves.
		/// </summary>
		public void Initialise()
		{
			m_adsCheckCanShow = new AdsCheckCanShow();
			m_adsCheckCanShow.SetGDPRManager(m_gdprManager);

			InitProviders();

			#region Common
			AdsProviderBase.OnInterstitialAdReadyEvent += InterstitialReadyEvent;
			AdsProviderBase.OnInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
			AdsProviderBase.OnInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
			AdsProviderBase.OnInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
			AdsProviderBase.OnInterstitialAdClickedEvent += InterstitialAdClickedEvent;
			AdsProviderBase.OnInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
			AdsProviderBase.OnInterstitialAdClosedEvent += InterstitialAdClosedEvent;

			AdsProviderBase.OnBannerAdLoadedEvent += BannerAdLoadedEvent;
			AdsProviderBase.OnBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
			AdsProviderBase.OnBannerAdClickedEvent += BannerAdClickedEvent;
			AdsProviderBase.OnBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
			AdsProviderBase.OnBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
			AdsProviderBase.OnBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

			AdsProviderBase.OnRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			AdsProviderBase.OnRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
			AdsProviderBase.OnRewardedVideoAdStartedEvent += RewardedVideoStartEvent;
			AdsProviderBase.OnRewardedVideoAdEndedEvent += RewardedVideoEndEvent;
			AdsProviderBase.OnRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			AdsProviderBase.OnRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
			AdsProviderBase.OnRewardedVideoAdClickedEvent += RewardedVideoClickedEvent;
			AdsProviderBase.OnRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

			AdsProviderBase.OnPlayableVideoAdStartedEvent += PlayableVideoAdStartedEvent;
			AdsProviderBase.OnPlayableVideoAdClosedEvent += PlayableVideoAdClosedEvent;
			AdsProviderBase.OnPlayableVideoAdRewardedEvent += PlayableVideoAdRewardedEvent;
			AdsProviderBase.OnPlayableVideoAdClickedEvent += PlayableVideoClickedEvent;
			AdsProviderBase.OnPlayableVideoAdShowFailedEvent += PlayableVideoAdShowFailedEvent;
			#endregion

			// A purchase or catalogue refresh can change the no-ads state, so each market handler
			// re-evaluates it and then refreshes the banner.
			MarketEvents.ProductsFetched += HandleProductsFetched;
			MarketEvents.InventoryFetched += HandleInventoryFetched;
			MarketEvents.ProductPurchased += HandleProductPurchased;
		}

		protected void OnDestroy()
		{
			MarketEvents.ProductsFetched -= HandleProductsFetched;
			MarketEvents.InventoryFetched -= HandleInventoryFetched;
			MarketEvents.ProductPurchased -= HandleProductPurchased;
		}

		/// <summary>
		/// Compares names case-insensitively. Any name other than IRONSOURCE_NAME yields a fresh
		/// AdsProviderBase that no other ad kind shares. A null name throws from ToLower.
		/// </summary>
		void ClassifyPlacementProvider(out AdsProviderBase providerObject, string providerName)
		{
			if(providerName.ToLower() == IRONSOURCE_NAME.ToLower())
			{
				if(m_ironsourceProvider == null)
				{
					m_ironsourceProvider = new AdsProviderIronSource();
				}
				providerObject = m_ironsourceProvider;
				return;
			}

			providerObject = new AdsProviderBase();
		}

		void InitProviders()
		{
			// get placement info
			GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
			// With no placement settings, interstitial, banner and reward share the one IronSource
			// instance. Playable gets a plain AdsProviderBase, because APPONBOARD_NAME does not
			// match.
			if(gameSettings.adsPlacementProvider != null)
			{
				// classify
				ClassifyPlacementProvider(out m_interstitialAdsProvider, gameSettings.adsPlacementProvider.interstitial);
				ClassifyPlacementProvider(out m_bannerAdsProvider, gameSettings.adsPlacementProvider.banner);
				ClassifyPlacementProvider(out m_rewardAdsProvider, gameSettings.adsPlacementProvider.reward);
				ClassifyPlacementProvider(out m_playableAdsProvider, gameSettings.adsPlacementProvider.playable);
			}
			else
			{
				ClassifyPlacementProvider(out m_interstitialAdsProvider, IRONSOURCE_NAME);
				ClassifyPlacementProvider(out m_bannerAdsProvider, IRONSOURCE_NAME);
				ClassifyPlacementProvider(out m_rewardAdsProvider, IRONSOURCE_NAME);
				ClassifyPlacementProvider(out m_playableAdsProvider, APPONBOARD_NAME);
			}
			
			// configure flags
			m_interstitialAdsProvider.DealInterstial = true;
			m_bannerAdsProvider.DealBanners = true;
			m_rewardAdsProvider.DealRewards = true;
			m_playableAdsProvider.DealPlayable = true;

			// proccess
			m_allProviders.Add(m_interstitialAdsProvider);
			if(!m_allProviders.Contains(m_rewardAdsProvider))
			{
				m_allProviders.Add(m_rewardAdsProvider);
			}
			if(!m_allProviders.Contains(m_bannerAdsProvider))
			{
				m_allProviders.Add(m_bannerAdsProvider);
			}
			if(!m_allProviders.Contains(m_playableAdsProvider))
			{
				m_allProviders.Add(m_playableAdsProvider);
			}

			foreach(AdsProviderBase adsProvider in m_allProviders)
			{
				// Each provider receives this component's GameObject.
				adsProvider.Init(gameObject);
			}
		}

		private void HandleProductsFetched()
		{
			ConfigureAdsEnabled();
			LoadBanner();
		}

		private void HandleProductPurchased()
		{
			ConfigureAdsEnabled();
			LoadBanner();
		}

		private void HandleInventoryFetched()
		{
			ConfigureAdsEnabled();
			LoadBanner();
		}

		/// <summary>
		/// Applies the no-ads state at start-up. Banners are not loaded here; that happens on
		/// market events or through EnableBannerAds.
		/// </summary>
		protected void Start()
		{
			ConfigureAdsEnabled();
		}

		/// <summary>
		/// Disabling ads destroys the banner through SetAdsEnabled. Enabling them loads nothing by
		/// itself, which is why the market handlers call LoadBanner afterwards.
		/// </summary>
		void ConfigureAdsEnabled()
		{
			bool hasPurchasedNoAds = Umbrella.Instance.Market.HasPurchasedNoAds();

			SetAdsEnabled(!hasPurchasedNoAds);
		}

		/// <summary>
		/// Acts only on a change. LoadBanner then either starts the banner cycle or destroys the
		/// banner, depending on the new value.
		/// </summary>
		public void EnableBannerAds(bool enabled)
		{
			if(enabled != m_bannerAdsEnabled)
			{
				m_bannerAdsEnabled = enabled;

				LoadBanner();
			}
		}

		/// <summary>
		/// Gets the banner ads provider.
		/// </summary>
		/// <returns>The banner ads provider.</returns>
		public AdsProviderBase GetBannerAdsProvider()
		{
			return m_bannerAdsProvider;
		}

		/// <summary>
		/// Gets the interstitial ads provider.
		/// </summary>
		/// <returns>The interstitial ads provider.</returns>
		public AdsProviderBase GetInterstitialAdsProvider()
		{
			return m_interstitialAdsProvider;
		}

		/// <summary>
		/// Gets the rewards ads provider.
		/// </summary>
		/// <returns>The rewards ads provider.</returns>
		public AdsProviderBase GetRewardsAdsProvider()
		{
			return m_rewardAdsProvider;
		}

		/// <summary>
		/// Gets the playable ads provider.
		/// </summary>
		/// <returns>The playable ads provider.</returns>
		public AdsProviderBase GetPlayableAdsProvider()
		{
			return m_playableAdsProvider;
		}

		public bool AreBannerAdsEnabled()
		{
			return m_bannerAdsEnabled;
		}

		/// <summary>
		/// If Initialise has not run yet, the list is empty and this loop does nothing.
		/// </summary>
		protected void OnEnable()
		{
			foreach(AdsProviderBase adsProvider in m_allProviders)
			{
				adsProvider.OnEnable();
			}
		}

		protected void OnDisable()
		{
			foreach(AdsProviderBase adsProvider in m_allProviders)
			{
				adsProvider.OnDisable();
			}
		}

		#endregion

		#region Ads Manager

		public void LoadInterstitial()
		{
			m_interstitialAdsProvider.LoadInterstitial();
		}

		public bool IsInterstitialReady() 
		{
			return m_interstitialAdsProvider.IsInterstitialReady();
		}

		/// <summary>
		/// Returns true only when a cross-promotion or provider interstitial starts. onFinish goes
		/// to the cross-promotion display, or is stored and called later from the close or failure
		/// events. On the false paths it is called at once, except for the two early returns: an
		/// interstitial already in progress, or a capped placement.
		/// </summary>
		public bool TryToShowInterstitial(string location, Action onFinish = null)
		{
			if(m_interstitialCallback != null)
			{
				return false;
			}

			if(m_adsEnabled && m_adsCheckCanShow.CanShowInterstitialAtLocation(location) && !DoesUserHaveFreeAdTime())
			{
				// The cap check is skipped for a null or empty location.
				if(!string.IsNullOrEmpty(location) && m_interstitialAdsProvider.IsInterstitialPlacementCapped(location))
				{
					return false;
				}
			
				m_currentInterstitialLocation = location;
				// The cross-promotion display is used here without a null check, so
				// SetCrossPromotionDisplay must be called before the first interstitial request.
				bool canShowCrossPromo = m_crossPromotionCheckCanShow.CanShowCrossPromotionInterstitial() && !m_crossPromotionCheckCanShow.IsCrossPromotionCoolingDown();

				bool isReady = m_interstitialAdsProvider.IsInterstitialReady();
				// Starts a load when no ad is ready, so a later call can succeed, while a
				// cross-promotion may still be shown now.
				if(!isReady)
				{
					m_interstitialAdsProvider.LoadInterstitial();
				}

				// show cross promotion or interstitial
				if(canShowCrossPromo || isReady)
				{
					// Cross-promotion takes priority when both a cross-promotion and a provider ad
					// are available.
					if(canShowCrossPromo)
					{
						m_crossPromotionCheckCanShow.ShowCrossPromotionInterstitial(onFinish, location);
					}
					else
					{
						m_interstitialCallback = onFinish;
						m_interstitialAdsProvider.ShowInterstitial(location);

						if(m_crossPromotionCheckCanShow != null)
						{
							m_crossPromotionCheckCanShow.OtherInsterstitialShown();
						}
					}

					AdEvents.SendAdStartedShowEvent();

					return true;
				}
			}

			// Logs a not-loaded event only when every other condition allowed a provider
			// interstitial but none was ready. Readiness is queried again after the load started
			// above.
			if(m_adsCheckCanShow.CanShowInterstitialAtLocation(location) &&
				m_adsEnabled &&
				!DoesUserHaveFreeAdTime() &&
				!m_interstitialAdsProvider.IsInterstitialReady())
			{
				Umbrella.Instance.Analytics.SendEvent("ad_interstitial_not_loaded", "location", location);
			}

			if(onFinish != null)
			{
				onFinish();
			}

			return false;
		}

		/// <summary>
		/// Unlike TryToShowInterstitial, ignores cross-promotion and always passes the location to
		/// the cap check, even when it is empty.
		/// </summary>
		public bool CanShowIntersitial(string location)
		{
			return m_adsCheckCanShow.CanShowInterstitialAtLocation(location) && m_adsEnabled && !DoesUserHaveFreeAdTime() && m_interstitialAdsProvider.IsInterstitialReady() && !m_interstitialAdsProvider.IsInterstitialPlacementCapped(location);
		}

		/// <summary>
		/// Checks nothing before showing, so callers use CanShowPlayableAd first. The result
		/// reaches onFinish only through PlayableVideoAdClosedEvent or
		/// PlayableVideoAdShowFailedEvent.
		/// </summary>
		public void ShowPlayableAd(Action<VideoResult> onFinish, string location)
		{
			m_currentPlayableAdLocation = location;		
			Umbrella.Instance.Analytics.SendEvent("ad_playable_displayed", "location", location);
			OnAdStarted();
			m_playableAdVideoCallback = onFinish;
			AdEvents.SendAdStartedShowEvent();
			m_playableAdsProvider.ShowRewardedVideo(location);
		}

		public bool CanShowPlayableAd(string location)
		{
			return m_playableAdsProvider.IsPlayableVideoAvailable(location);
		}

		public bool CanShowUserRequestedAd(string location)
		{
			return m_rewardAdsProvider.IsRewardedVideoAvailable(location);
		}

		/// <summary>
		/// Always returns true and does not check availability, so callers use
		/// CanShowUserRequestedAd first. The callback is resolved by the close, reward or
		/// show-failed events.
		/// </summary>
		public bool ShowUserRequestedAd(string location, Action<VideoResult> onFinish)
		{
			m_currentAdRewardLocation = location;
			Umbrella.Instance.Analytics.SendEvent("ad_reward_displayed", "location", m_currentAdRewardLocation);

			//Check if waiting for reward skip
			if(m_skippedWaitCoroutine != null)
			{
				//Turn off Skip Wait Coroutine
				MonoSingleton<CoroutineHelper>.Instance.StopCoroutine(m_skippedWaitCoroutine);
				m_skippedWaitCoroutine = null;

				//Reset flags
				m_rewardAdClosed = false;
				m_rewardAdRewarded = false;
			}

			OnAdStarted();

			m_userRequestedVideoCallback = onFinish;
			AdEvents.SendAdStartedShowEvent();
			m_rewardAdsProvider.ShowRewardedVideo(location);

			return true;
		}

		public void DoOnApplicationPause(bool isPaused) 
		{
			foreach(AdsProviderBase adsProvider in m_allProviders)
			{
				adsProvider.OnApplicationPause(isPaused);
			}
		}

		public bool GetAdsEnabled()
		{
			return m_adsEnabled;
		}

		private void SetAdsEnabled(bool enabled)
		{
			m_adsEnabled = enabled;

			if(!m_adsEnabled)
			{
				DestroyBanner();
			}
		}

		public void OnPurchasedNoAds()
		{
			ConfigureAdsEnabled();
		}

		/// <summary>
		/// A plain flag, not a counter: two starts followed by one finish leave no ad marked as
		/// started.
		/// </summary>
		public void OnAdStarted()
		{
			if(m_adStarted)
			{
				return;
			}
			m_adStarted = true;
		}

		public void OnAdFinished()
		{
			if(!m_adStarted)
			{
				return;
			}

			m_adStarted = false;
		}

		/// <summary>
		/// Any exception is discarded. If one provider throws, the loop ends there and later
		/// providers in m_allProviders are not updated.
		/// </summary>
		public void SetConsent(bool consented)
		{
			try
			{
				foreach (AdsProviderBase adsProvider in m_allProviders)
				{
					adsProvider.SetConsent(consented);
				}
			}
			catch
			{
				
			}
		}

		#endregion

		#region Banner

		/// <summary>
		/// Loads the banner.
		/// </summary>
		public void LoadBanner()
		{
			// The first call only schedules WaitLoadBanner and returns. The first real load
			// therefore waits m_adReloadTime and until no ad is on screen.
			if(m_firstTimeBannerInit)
			{
				MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(WaitLoadBanner());
				return;
			}
			// DoesUserHaveFreeAdTime may itself call LoadBanner once, when the window has just
			// expired. By then m_freeNoAdsEndTime is 0, so the nested call does not recurse again.
			if(m_adsEnabled && m_bannerAdsEnabled && !DoesUserHaveFreeAdTime())
			{	
				// Proceeds when no banner is in flight, or when the countdown has forced a
				// cross-promotion re-check.
				if(!m_bannerLoadingOrShowing || m_forceCheckForCrossPromoCounter)
				{		
					bool canShowCrossPromoBanner = m_crossPromotionCheckCanShow.CanShowCrossPromotionBanner();
					// Three cases follow. If cross-promotion is allowed, any loaded provider
					// banner is destroyed and the cross-promotion banner is shown; its success and
					// failure callbacks re-enter LoadBanner. If it is not allowed and no re-check
					// was forced, the provider banner loads and its events drive the next step. If
					// it is not allowed after a forced re-check, the current banner stays and the
					// countdown restarts.
					if(canShowCrossPromoBanner)
					{	
						if(m_bannerLoaded)
						{
							DestroyBanner();
						}
						m_crossPromotionCheckCanShow.ShowCrossPromotionBanner(() => BannerDisplayedSuccess(), () => FailedLoadCrossPromoBanner());
					}
					else if(!m_forceCheckForCrossPromoCounter)
					{
						m_bannerAdsProvider.LoadBanner();
					}
					else
					{	
						StartBannerCountDownTimer();
					}

					// Marked busy only after a request is dispatched. The flag is cleared again by
					// BannerDisplayedSuccess, FailedLoadCrossPromoBanner, FailedLoadBanner or
					// DestroyBanner.
					m_bannerLoadingOrShowing = true;
					m_forceCheckForCrossPromoCounter = false;
				}
			}
			else
			{
				DestroyBanner();
			}
		}

		public void SetBannerPosition(BannerPosition pos)
		{
			m_bannerAdsProvider.SetBannerPosition(pos);
		}

		/// <summary>
		/// Clears the provider banner, the cross-promotion banner and the countdown, and marks the
		/// banner idle so the next LoadBanner call can start over.
		/// </summary>
		public void DestroyBanner()
		{
			m_bannerAdsProvider.DestroyBanner();
			StopBannerCountDownTimer();
			m_bannerLoaded = false;

			if(m_crossPromotionCheckCanShow != null)
			{
				m_crossPromotionCheckCanShow.BannerDestroy();
			}
			m_bannerLoadingOrShowing = false;
		}

		/// <summary>
		/// bannerCountUpTime is in milliseconds; for example, 30000 waits 30 seconds. A value of 0
		/// or less ends at once without forcing a re-check, so the banner stays until some other
		/// event reloads it.
		/// </summary>
		private IEnumerator BannerCountDownTimer()
		{
			GameSettings gameSettings = Umbrella.Instance.GameSettings.GetGameSettings();
			float timeToCount = gameSettings.adSettings.bannerCountUpTime / 1000f;
			if(timeToCount > 0)
			{
				yield return new WaitForSeconds(timeToCount);
				m_forceCheckForCrossPromoCounter = true;
				BannerDisplayedSuccess();
			}
		}

		private void StartBannerCountDownTimer()
		{
			StopBannerCountDownTimer();
			// Started on this component rather than on CoroutineHelper, because
			// StopBannerCountDownTimer stops it through this component's StopCoroutine.
			m_bannerCountDownTimerCoroutine = StartCoroutine(BannerCountDownTimer());
		}

		private void StopBannerCountDownTimer()
		{
			if(m_bannerCountDownTimerCoroutine != null)
			{
				StopCoroutine(m_bannerCountDownTimerCoroutine);
				m_bannerCountDownTimerCoroutine = null;
			}
		}

		/// <summary>
		/// Reached after a cross-promotion banner is displayed, after the countdown ends, or when a
		/// banner's screen is dismissed. It re-enters LoadBanner with the busy flag cleared.
		/// </summary>
		private void BannerDisplayedSuccess()
		{
			m_bannerLoadingOrShowing = false;
			StopBannerCountDownTimer();
			LoadBanner();
		}

		private void FailedLoadCrossPromoBanner()
		{
			m_bannerLoadingOrShowing = false;
			LoadBanner();
		}

		/// <summary>
		/// A provider banner failure retries through WaitLoadBanner, so each failure lengthens the
		/// next wait.
		/// </summary>
		private void FailedLoadBanner()
		{
			m_bannerLoadingOrShowing = false;
			// The earlier wait is stopped, so repeated failures leave one wait pending.
			if(m_waitLoadBannerCoroutine != null)
			{
				MonoSingleton<CoroutineHelper>.Instance.StopCoroutine(m_waitLoadBannerCoroutine);
			}
			m_waitLoadBannerCoroutine = WaitLoadBanner();
			MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(m_waitLoadBannerCoroutine);
		}

		/// <summary>
		/// Uses a fixed wait of AD_RELOAD_WAIT_TIME seconds, with no doubling, unlike the banner
		/// retry.
		/// </summary>
		IEnumerator WaitLoadInterstitial()
		{
			yield return new WaitForSeconds(AD_RELOAD_WAIT_TIME);

			LoadInterstitial();
		}

		/// <summary>
		/// Trace after a successful load: the first failure waits 5 seconds, then the delay becomes
		/// 10; the next failure waits 10, then 20. Clearing m_firstTimeBannerInit lets the final
		/// LoadBanner go past the first-call branch.
		/// </summary>
		IEnumerator WaitLoadBanner()
		{
			yield return new WaitForSeconds(m_adReloadTime);
			yield return new WaitWhile(() => m_adStarted);

			m_adReloadTime *= 2;
			m_firstTimeBannerInit = false;
			LoadBanner();
		}

		IEnumerator WaitRewardAdSkipped()
		{
			yield return new WaitForSeconds(REWARD_FAILED_WAIT);

			// If the reward arrived during the wait, RewardedVideoAdRewardedEvent has already
			// reported Finished and cleared m_rewardAdClosed, so nothing is reported here.
			if(m_rewardAdClosed && m_userRequestedVideoCallback != null)
			{
				m_userRequestedVideoCallback(VideoResult.Skipped);
				m_userRequestedVideoCallback = null;

				m_rewardAdRewarded = false;
				m_rewardAdClosed = false;

				AdEvents.SendRewardAdSkipped(m_currentAdRewardLocation);
				AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
				Umbrella.Instance.Analytics.SendEvent("ad_reward_skipped", "location", m_currentAdRewardLocation);
				OnAdFinished();
			}

			// Cleared whether or not Skipped was reported, so ShowUserRequestedAd no longer sees a
			// pending wait.
			m_skippedWaitCoroutine = null;
		}

		#endregion

		#region Ads Time Remover

		/// <summary>
		/// Extends an active window or starts a new one from now. For example, with the end at
		/// 1,000,000, now at 900,000 and 60,000 added, the end becomes 1,060,000. The LoadBanner
		/// that follows destroys the banner while the window is active.
		/// </summary>
		public void GiveFreeNoAdsTime(long timeToAdd)
		{
			if(m_freeNoAdsEndTime >= TimeUtils.GetEpochTimeMills())
			{
				m_freeNoAdsEndTime += timeToAdd;
			}
			else
			{
				m_freeNoAdsEndTime = timeToAdd + TimeUtils.GetEpochTimeMills();
			}

			LoadBanner();
		}

		/// <summary>
		/// Sets the raw end time without refreshing the banner.
		/// </summary>
		public void SetFreeNoAdsTime(long time)
		{
			m_freeNoAdsEndTime = time;
		}

		public long GetFreeNoAdsTime()
		{
			return m_freeNoAdsEndTime;
		}

		/// <summary>
		/// The end is inclusive: a current time equal to m_freeNoAdsEndTime still counts as free.
		/// Once the window expires, the end is reset to 0 and the banner is reloaded as a side
		/// effect.
		/// </summary>
		public bool DoesUserHaveFreeAdTime()
		{
			if(m_freeNoAdsEndTime <= 0)
			{
				return false;
			}

			long epochTime = TimeUtils.GetEpochTimeMills();

			if(epochTime <= m_freeNoAdsEndTime)
			{
				return true;
			}
			else
			{
				m_freeNoAdsEndTime = 0;
				LoadBanner();
				return false;
			}
		}

		#endregion

		#region Interstitial Events

		/// <summary>
		/// Exceptions from the caller's callback are logged so that the event handler calling this
		/// one still finishes. The callback is cleared either way, which frees
		/// TryToShowInterstitial for the next request.
		/// </summary>
		void CallInterstitialCallback()
		{
			if(m_interstitialCallback != null)
			{
				try
				{
					m_interstitialCallback();
				}
				catch(Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}

			m_interstitialCallback = null;
		}

		private void InterstitialReadyEvent()
		{
			AdEvents.SendInterstitialAdAvailabilityEvent(true);
		}

		/// <summary>
		/// A load failure also releases a caller still waiting on an interstitial, then retries the
		/// load after AD_RELOAD_WAIT_TIME.
		/// </summary>
		private void InterstitialLoadFailedEvent(string error)
		{
			CallInterstitialCallback();
			MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(WaitLoadInterstitial());
		}

		private void InterstitialShowSuccessEvent()
		{
			AdEvents.SendInterstitialAboutToShowEvent();
			Umbrella.Instance.Analytics.SendEvent("ad_interstitial_displayed", "location", m_currentInterstitialLocation);
		}

		/// <summary>
		/// Releases the caller, reloads at once, logs the provider's error text and clears the
		/// ad-started flag.
		/// </summary>
		private void InterstitialShowFailEvent(string error)
		{
			CallInterstitialCallback();

			LoadInterstitial();

			Umbrella.Instance.Analytics.SendEvent("ad_interstitial_show_failed", new AnalyticsHandler.Param[]{ new AnalyticsHandler.Param("location", m_currentInterstitialLocation), new AnalyticsHandler.Param("ads_provider_error", error) });
			
			OnAdFinished();

			AdEvents.SendAdFailedShowEvent();
		}

		private void InterstitialAdClickedEvent()
		{
			Umbrella.Instance.Analytics.SendEvent("ad_interstitial_clicked", "location", m_currentInterstitialLocation);
		}

		private void InterstitialAdOpenedEvent()
		{
			OnAdStarted();
		}

		/// <summary>
		/// Clears the ad-started flag and adds one to the stored interstitials_watched count. It
		/// then runs the caller's callback before requesting the next interstitial.
		/// </summary>
		private void InterstitialAdClosedEvent(string adUnit)
		{
			OnAdFinished();

			int interstitialsWatched = Umbrella.Instance.Core.GetInt("interstitials_watched", 0, null);
			interstitialsWatched++;
			Umbrella.Instance.Core.SetInt("interstitials_watched", interstitialsWatched, null);
			
			CallInterstitialCallback();

			LoadInterstitial();

			Umbrella.Instance.Analytics.SendEvent("ad_interstitial_closed", "location", m_currentInterstitialLocation);

			AdEvents.SendInterstitialAdShownEvent(m_currentInterstitialLocation);

			AdEvents.SendAdShownEvent(m_currentInterstitialLocation);
		}

		#endregion

		#region Banner Events

		/// <summary>
		/// A successful load resets the banner retry delay. If banner ads were disabled while the
		/// load was in flight, the new banner is destroyed at once. The countdown starts in both
		/// cases.
		/// </summary>
		private void BannerAdLoadedEvent()
		{
			m_bannerLoaded = true;
			m_adReloadTime = AD_RELOAD_WAIT_TIME;

			if(!m_bannerAdsEnabled)
			{
				m_bannerAdsProvider.DestroyBanner();
				m_bannerLoaded = false;
			}
			StartBannerCountDownTimer();
		}

		private void BannerAdLoadFailedEvent(string error)
		{
			FailedLoadBanner();
		}

		private void BannerAdClickedEvent()
		{
			Umbrella.Instance.Analytics.SendEvent("ad_banner_clicked");
		}

		private void BannerAdScreenPresentedEvent()
		{

		}

		/// <summary>
		/// A dismissed banner screen is handled like a completed display, so the banner cycle
		/// continues.
		/// </summary>
		private void BannerAdScreenDismissedEvent()
		{
			BannerDisplayedSuccess();
		}

		private void BannerAdLeftApplicationEvent()
		{

		}

		#endregion

		#region Reward Events

		/// <summary>
		/// Invokes the callback at most once per ad, logging any exception, then clears it.
		/// </summary>
		void CallRewardCallback(VideoResult result)
		{
			if(m_userRequestedVideoCallback != null)
			{
				try
				{
					m_userRequestedVideoCallback(result);
				}
				catch(Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}

			m_userRequestedVideoCallback = null;
		}

		private void RewardedVideoAdOpenedEvent()
		{
			OnAdStarted();
		}

		/// <summary>
		/// If the reward came first, the ad is resolved as Finished now. Otherwise the close is
		/// recorded and WaitRewardAdSkipped gives the reward REWARD_FAILED_WAIT seconds to arrive
		/// before reporting Skipped.
		/// </summary>
		private void RewardedVideoAdClosedEvent()
		{	
			Umbrella.Instance.Analytics.SendEvent("ad_reward_closed", "location", m_currentAdRewardLocation);

			//Check if has received reward
			if(m_rewardAdRewarded)
			{
				CallRewardCallback(VideoResult.Finished);
				AdEvents.SendRewardAdShownEvent(m_currentAdRewardLocation);

				AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
				OnAdFinished();

				m_rewardAdRewarded = false;
			}
			else
			{
				m_rewardAdClosed = true;
				//If not received wait for reward to come, note this might be user skipping 
				m_skippedWaitCoroutine = WaitRewardAdSkipped();
				MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(m_skippedWaitCoroutine);
			}
		}

		private void RewardedVideoStartEvent()
		{
		}

		private void RewardedVideoEndEvent()
		{
		}

		/// <summary>
		/// The mirror of the close handler: if the close came first, the ad is resolved as Finished
		/// now; otherwise the reward is recorded for the close to use.
		/// </summary>
		private void RewardedVideoAdRewardedEvent(AdPlacement placement)
		{
			Umbrella.Instance.Analytics.SendEvent("ad_reward_rewarded", "location", m_currentAdRewardLocation);

			//Check if has closed
			if(m_rewardAdClosed)
			{
				CallRewardCallback(VideoResult.Finished);
				AdEvents.SendRewardAdShownEvent(m_currentAdRewardLocation);

				AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
				OnAdFinished();

				m_rewardAdClosed = false;
			}
			else
			{
				m_rewardAdRewarded = true;
			}
		}

		/// <summary>
		/// The message joins the code and the text without a separator; for example, code 7 with
		/// text "x" becomes "7x".
		/// </summary>
		private void RewardedVideoAdShowFailedEvent(int errorCode, string error)
		{
			Umbrella.Instance.Analytics.SendEvent("ad_reward_failed", new AnalyticsHandler.Param("location", m_currentAdRewardLocation), new AnalyticsHandler.Param("message", errorCode + error));

			if(errorCode == ERROR_CODE_NO_INTERNET)
			{
				CallRewardCallback(VideoResult.FailedNoInternet);
			}
			else
			{
				CallRewardCallback(VideoResult.Failed);
			}

			OnAdFinished();

			AdEvents.SendAdFailedShowEvent();
		}

		private void RewardedVideoAvailabilityChangedEvent(bool available)
		{	
			AdEvents.SendRewardAdAvailabilityEvent(available);
		}

		private void RewardedVideoClickedEvent(AdPlacement adPlacement)
		{

		}
		#endregion

		#region Playable Events

		void CallPlayableCallback(VideoResult result)
		{
			if(m_playableAdVideoCallback != null)
			{
				try
				{
					m_playableAdVideoCallback(result);
				}
				catch(Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}

			m_playableAdVideoCallback = null;
		}

		private void PlayableVideoAdStartedEvent()
		{
			OnAdStarted();
		}

		/// <summary>
		/// Reports Finished only if the reward event arrived before this close; otherwise it
		/// reports Failed at once, with no wait of the kind used for rewarded ads.
		/// </summary>
		private void PlayableVideoAdClosedEvent()
		{
			OnAdFinished();

			Umbrella.Instance.Analytics.SendEvent("ad_playable_closed", "location", m_currentPlayableAdLocation);
			//Give out reward if watch complete
			if(m_playableAdRewarded)
			{
				CallPlayableCallback(VideoResult.Finished);
				m_playableAdRewarded = false;
			}
			else
			{
				CallPlayableCallback(VideoResult.Failed);
			}

			AdEvents.SendPlayableAdShownEvent();
			AdEvents.SendAdShownEvent(m_currentPlayableAdLocation);
		}

		private void PlayableVideoAdRewardedEvent(AdPlacement placement)
		{
			Umbrella.Instance.Analytics.SendEvent("ad_playable_rewarded", "location", m_currentPlayableAdLocation);
			m_playableAdRewarded = true;
		}

		/// <summary>
		/// Maps the error code the same way as the rewarded path, then clears the ad-started flag.
		/// </summary>
		private void PlayableVideoAdShowFailedEvent(int errorCode, string error)
		{
			Umbrella.Instance.Analytics.SendEvent("ad_playable_failed", new AnalyticsHandler.Param("location", m_currentPlayableAdLocation), new AnalyticsHandler.Param("message", errorCode + error));
			if(errorCode == ERROR_CODE_NO_INTERNET)
			{
				CallPlayableCallback(VideoResult.FailedNoInternet);
			}
			else
			{
				CallPlayableCallback(VideoResult.Failed);
			}

			AdEvents.SendAdFailedShowEvent();

			OnAdFinished();
		}

		private void PlayableVideoClickedEvent(AdPlacement adPlacement)
		{

		}

		#endregion
	}
}
