using System.Collections.Generic;
using KWCore.Utils;
using UnityEngine;

namespace KWCore.UI
{
    /// <summary>
    /// A stack of screens built from their prefabs.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private readonly List<Screen> m_screens = new List<Screen>();

        /// <summary>
        /// Shows the screen of the prefab; the current one is destroyed, or hidden under it when kept.
        /// </summary>
        public Screen ReplaceScreen(string prefabPath, bool keepPrevious)
        {
            if (m_screens.Count > 0)
            {
                Screen current = m_screens[m_screens.Count - 1];
                if (keepPrevious)
                {
                    current.gameObject.SetActive(false);
                }
                else
                {
                    m_screens.Remove(current);
                    Destroy(current.gameObject);
                }
            }

            Screen screen = Instantiate(Resources.Load<GameObject>(prefabPath)).GetComponent<Screen>();
            m_screens.Add(screen);
            return screen;
        }

        /// <summary>
        /// Destroys the top screen and shows the one below.
        /// </summary>
        public void PopScreen()
        {
            Screen top = m_screens[m_screens.Count - 1];
            m_screens.Remove(top);
            Destroy(top.gameObject);
            if (m_screens.Count > 0)
            {
                m_screens[m_screens.Count - 1].gameObject.SetActive(true);
            }
        }
    }
}
