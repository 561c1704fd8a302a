/*
 * Looks strings up in a table that is loaded on the first lookup from the Localisation text asset
 * and kept for every later lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KWCore
{
    /// <summary>
    /// Strings from Resources/Localisation.json; an unknown key returns the key itself.
    /// </summary>
    public class LocalisationManager
    {
        [Serializable]
        public class Entry
        {
            public string key;
            public string value;
        }

        [Serializable]
        public class Table
        {
            public Entry[] entries;
        }

        private Dictionary<string, string> m_strings;

        public string GetLocalisedString(string key)
        {
            if (m_strings == null)
            {
                // ToDictionary throws on a repeated key, and Resources.Load gives null for a
                // missing asset, so .text throws; either way m_strings stays null and the next
                // call tries again.
                m_strings = JsonUtility.FromJson<Table>(Resources.Load<TextAsset>("Localisation").text).entries.ToDictionary(e => e.key, e => e.value);
            }
            // For example, with no "Generic.NoInternet" entry, the caller gets
            // "Generic.NoInternet" back, and that key is what appears on screen.
            return m_strings.TryGetValue(key, out string value) ? value : key;
        }
    }
}
