/*
 * Unity component whose only effect is setting a 60 fps target when it wakes, on every platform
 * except Android.
 */
using UnityEngine;
using UnityEngine.Networking;
using KWGameplay;

namespace KWGameplay
{
    public class Analytics : MonoBehaviour
    {
        private void Awake()
        {
            // On Android this branch is skipped, so whatever target frame rate is already in
            // effect stays unchanged.
            if (Application.platform != RuntimePlatform.Android)
            {
                Application.targetFrameRate = 60;
            }

        }

        private void Start()
        {
        }

        private void FBInitCallback()
        {
        }

        public void OnApplicationPause(bool paused)
        {
        }
    }

}
