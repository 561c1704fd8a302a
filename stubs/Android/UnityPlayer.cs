// Stand-in for the Android device side, which is not rebuilt here: Unity's player class and the game's
// activity with its rewarded-video and splash calls. It plays no video: a video is reported as watched at once.
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        /// <summary>
        /// Delivers a message to the named game object, as Unity's player does for Java code.
        /// </summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            GameObject.Find(gameObjectName).SendMessage(methodName, message);
        }
    }

    public class UnityPlayerActivity
    {
        public void showVideo(int type, string title, string extra)
        {
            Debug.Log("[android] rewarded video " + type + " \"" + title + "\" watched");
            UnityPlayer.UnitySendMessage("AndroidCallUnity", "OnVideoWatched", type.ToString());
        }

        public void hideSplash()
        {
            Debug.Log("[android] splash hidden");
        }
    }
}
