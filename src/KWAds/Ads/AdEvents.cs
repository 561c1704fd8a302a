/*
 * Static events about ad display that any script can subscribe to. Each Send method raises its one
 * event synchronously and does nothing when no handler is registered; subscriptions last until
 * removed, because the events are static.
 */
using System;

namespace KWAds.Ads
{
	/// <summary>
	/// Events about the ads shown, for other scripts to listen to.
	/// </summary>
	public static class AdEvents
	{
		public static event Action AdStartedShow;
		/// <summary>
		/// The string given to AdShown and the shown or skipped events is the location passed to
		/// the matching Send call.
		/// </summary>
		public static event Action<string> AdShown;
		public static event Action AdFailedShow;
		/// <summary>
		/// The availability events carry whether an ad of that kind can be shown now.
		/// </summary>
		public static event Action<bool> InterstitialAdAvailability;
		public static event Action InterstitialAboutToShow;
		public static event Action<string> InterstitialAdShown;
		public static event Action<bool> RewardAdAvailability;
		public static event Action<string> RewardAdShown;
		public static event Action<string> RewardAdSkipped;
		public static event Action PlayableAdShown;

		public static void SendAdStartedShowEvent()
		{
			AdStartedShow?.Invoke();
		}

		public static void SendAdShownEvent(string location)
		{
			AdShown?.Invoke(location);
		}

		public static void SendAdFailedShowEvent()
		{
			AdFailedShow?.Invoke();
		}

		public static void SendInterstitialAdAvailabilityEvent(bool available)
		{
			InterstitialAdAvailability?.Invoke(available);
		}

		public static void SendInterstitialAboutToShowEvent()
		{
			InterstitialAboutToShow?.Invoke();
		}

		public static void SendInterstitialAdShownEvent(string location)
		{
			InterstitialAdShown?.Invoke(location);
		}

		public static void SendRewardAdAvailabilityEvent(bool available)
		{
			RewardAdAvailability?.Invoke(available);
		}

		public static void SendRewardAdShownEvent(string location)
		{
			RewardAdShown?.Invoke(location);
		}

		public static void SendRewardAdSkipped(string location)
		{
			RewardAdSkipped?.Invoke(location);
		}

		public static void SendPlayableAdShownEvent()
		{
			PlayableAdShown?.Invoke();
		}
	}
}
