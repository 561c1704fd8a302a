using UnityEngine;

namespace KWCore.UI
{
    /// <summary>
    /// Base of every screen that the ScreenManager shows.
    /// </summary>
    public class Screen : MonoBehaviour
    {
    }
}
