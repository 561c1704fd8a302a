using System;
using KWCore;
using KWGDPR.GDPR;

namespace KWAds.Utils
{
	public class AdsCheckCanShow
	{
		private GDPRManager m_gdprManager;

		public void SetGDPRManager(GDPRManager gdprManager)
		{
			m_gdprManager = gdprManager;
		}

		/// <summary>
		/// An interstitial may show only at the locations listed in the ad settings.
		/// </summary>
		public bool CanShowInterstitialAtLocation(string location)
		{
			return Array.IndexOf(Umbrella.Instance.GameSettings.GetGameSettings().adSettings.interstitialLocations, location) >= 0;
		}
	}
}
