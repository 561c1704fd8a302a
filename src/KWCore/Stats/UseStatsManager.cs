using UnityEngine;

namespace KWCore.Stats
{
    /// <summary>
    /// Persisted counts of boots and sessions: a boot counts one of each, a resume after a pause one session.
    /// </summary>
    public class UseStatsManager
    {
        private const string KEY_BOOTS = "use_stats_boots";
        private const string KEY_SESSIONS = "use_stats_sessions";

        public int GetNumberOfBoots()
        {
            return PlayerPrefs.GetInt(KEY_BOOTS, 0);
        }

        public int GetNumberOfSessions()
        {
            return PlayerPrefs.GetInt(KEY_SESSIONS, 0);
        }

        public void CountBoot()
        {
            PlayerPrefs.SetInt(KEY_BOOTS, GetNumberOfBoots() + 1);
            PlayerPrefs.SetInt(KEY_SESSIONS, GetNumberOfSessions() + 1);
        }

        public void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                PlayerPrefs.SetInt(KEY_SESSIONS, GetNumberOfSessions() + 1);
            }
        }
    }
}
