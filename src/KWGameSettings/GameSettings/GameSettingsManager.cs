/*
 * Loads the TextAsset resource named GameSettings and parses it with JsonUtility on the first
 * call, then caches the result so later calls return that same object.
 */
using UnityEngine;

namespace KWGameSettings.GameSettings
{
    public class GameSettingsManager
    {
        private GameSettings m_settings;

        /// <summary>
        /// The settings, loaded once.
        /// </summary>
        public GameSettings GetGameSettings()
        {
            if (m_settings == null)
            {
                m_settings = JsonUtility.FromJson<GameSettings>(Resources.Load<TextAsset>("GameSettings").text);
            }
            return m_settings;
        }
    }
}
