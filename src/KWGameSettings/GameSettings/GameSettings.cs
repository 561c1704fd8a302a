/*
 * Serializable data classes for the game's settings. The outer class holds one field for each
 * group, and each nested class is a group of plain fields. Unity's serializers match fields by
 * name, so a renamed field loads as its default: null, zero or false.
 */
using System;
using KWMarket.Market;

namespace KWGameSettings.GameSettings
{
    /// <summary>
    /// The game's settings, read from Resources/GameSettings.json. Times are in milliseconds.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        [Serializable]
        public class TipTriggers
        {
            public string tipMultiEnemy;
            public string tipSelfShot;
        }

        /// <summary>
        /// Each trigger is "SceneName:" and the scene that shows that tutorial.
        /// </summary>
        [Serializable]
        public class FTUETriggers
        {
            public string FTUE1;
            public string FTUE2;
            public string FTUE3;
            public string FTUE4;
        }

        [Serializable]
        public class GameplaySettings
        {
            public TipTriggers tipTriggers;
            public FTUETriggers ftueTriggers;
            /// <summary>
            /// timeUntilSkip, endOfStageDelay and timeBeforeGemNoThanks are milliseconds, so code
            /// that waits in seconds divides by 1000: 2500 becomes 2.5 seconds.
            /// </summary>
            public int timeUntilSkip;
            public bool skipEnabled;
            public int skipFailCount;
            public int endOfStageDelay;
        }

        [Serializable]
        public class GemSettings
        {
            public bool gemsEnabled;
            public int levelCompleteGems;
            public int stageCompleteGems;
            public bool autoAwardGems;
            public int levelsBeforeGemMultiplier;
            public int timeBeforeGemNoThanks;
        }

        /// <summary>
        /// The ad network that serves each kind of ad.
        /// </summary>
        [Serializable]
        public class AdsPlacementProvider
        {
            public string interstitial;
            public string banner;
            public string reward;
            public string playable;
        }

        [Serializable]
        public class AdSettings
        {
            public int bannerCountUpTime;
            /// <summary>
            /// AdsCheckCanShow matches a location by exact, case-sensitive equality, so "Level_End"
            /// does not match "level_end"; a null array makes Array.IndexOf throw.
            /// </summary>
            public string[] interstitialLocations;
        }

        [Serializable]
        public class SubscriptionSettings
        {
            public bool enabled;

            public bool GetSubscriptionEnabled()
            {
                return enabled;
            }
        }

        [Serializable]
        public class Stage
        {
            public string sceneName;
            public string clientID;
            public int enemies;
            public int players;
        }

        /// <summary>
        /// A world's stages; the last one is its boss.
        /// </summary>
        [Serializable]
        public class World
        {
            /// <summary>
            /// The boss is the last stage, so with 5 stages it is stages[4]; an empty array has no
            /// boss.
            /// </summary>
            public Stage[] stages;
        }

        public GameplaySettings gameplaySettings;
        public GemSettings gemSettings;
        public AdsPlacementProvider adsPlacementProvider;
        public AdSettings adSettings;
        public SubscriptionSettings subscriptionSettings;
        public World[] worlds;
        /// <summary>
        /// BossNames picks bossNames[world % length], so with 3 names world 4 gets bossNames[1]; an
        /// empty array makes the modulo divide by zero and throw.
        /// </summary>
        public string[] bossNames;
        public ProjectCosmeticScriptable[] cosmetics;
        public Product[] products;
        public string noAdsProductCode;
        public string subscriptionProductCode;
        public ProductSpecialOffer[] specialOffers;
    }
}
