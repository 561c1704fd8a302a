/*
 * Builds the framework's services in Awake, which MonoSingleton.Instance triggers on first access,
 * and keeps them as properties for the rest of the game. The order matters: base.Awake sets the
 * instance first, so any code reached during Awake that calls Umbrella.Instance finds this object
 * instead of creating another. The ads manager gets its cross-promotion display before Initialise,
 * and pause events go on to the ads manager and the use stats.
 */
using KWAds.Ads;
using KWAnalytics.Analytics;
using KWCore.Utils;
using KWCrossPromotion.CrossPromotion;
using KWGameSettings.GameSettings;
using KWMarket.Market;

namespace KWCore
{
    /// <summary>
    /// Holds the framework's services. Its start-up joins the parts that nothing else starts: the ads manager
    /// with its cross-promotion display, the boot count and the market fetch.
    /// </summary>
    public class Umbrella : MonoSingleton<Umbrella>
    {
        public LocalisationManager Localisation { get; private set; }
        public GameSettingsManager GameSettings { get; private set; }
        public AdsManager Ads { get; private set; }
        public CoreManager Core { get; private set; }
        public AudioManager Audio { get; private set; }
        public AnalyticsHandler Analytics { get; private set; }
        public ProductManager Market { get; private set; }
        public CrossPromotionDisplay CrossPromotion { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Localisation = new LocalisationManager();
            GameSettings = new GameSettingsManager();
            Core = new CoreManager();
            Audio = gameObject.AddComponent<AudioManager>();
            Analytics = new AnalyticsHandler();
            Market = new ProductManager();
            CrossPromotion = new CrossPromotionDisplay();

            Ads = gameObject.AddComponent<AdsManager>();
            Ads.SetCrossPromotionDisplay(CrossPromotion);
            Ads.Initialise();

            // Every Awake counts one boot and one session in storage.
            Core.GetUseStats().CountBoot();
            Market.FetchProducts();
        }

        private void OnApplicationPause(bool paused)
        {
            Ads.DoOnApplicationPause(paused);
            Core.GetUseStats().OnApplicationPause(paused);
        }
    }
}
