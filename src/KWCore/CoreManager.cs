using KWCore.Stats;
using KWCore.UI;
using UnityEngine;

namespace KWCore
{
    /// <summary>
    /// Storage over PlayerPrefs (a key with an id is stored per id), use stats, the info pop-up and the
    /// connection check.
    /// </summary>
    public class CoreManager
    {
        private const string POPUP_INFO = "Prefabs/Popups/PopUpInfo";

        private readonly UseStatsManager m_useStats = new UseStatsManager();

        public int GetInt(string key, int defaultValue, string id)
        {
            return PlayerPrefs.GetInt(Key(key, id), defaultValue);
        }

        public void SetInt(string key, int value, string id)
        {
            PlayerPrefs.SetInt(Key(key, id), value);
        }

        public void SetLong(string key, long value, string id = null)
        {
            PlayerPrefs.SetString(Key(key, id), value.ToString());
        }

        public UseStatsManager GetUseStats()
        {
            return m_useStats;
        }

        /// <summary>
        /// Opens the info pop-up; texts left null get the localised no-internet texts.
        /// </summary>
        public void ShowPopUpInfo(string title = null, string message = null)
        {
            LocalisationManager localisation = Umbrella.Instance.Localisation;
            PopUpBase.ShowPopup<PopUpInfo>(POPUP_INFO).SetText(
                title ?? localisation.GetLocalisedString("Generic.NoInternetTitle"),
                message ?? localisation.GetLocalisedString("Generic.NoInternet"));
        }

        /// <summary>
        /// True when a network may be reached; otherwise shows the info pop-up.
        /// </summary>
        public bool CheckForConnectionToPlay()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                return true;
            }

            ShowPopUpInfo();
            return false;
        }

        private static string Key(string key, string id)
        {
            return id == null ? key : key + "_" + id;
        }
    }
}
