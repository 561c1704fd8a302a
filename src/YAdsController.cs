using UnityEngine;

/// <summary>
/// Bridge to the rewarded videos of the Android activity, on the "AndroidCallUnity" object. The activity
/// answers through UnitySendMessage; a watched video raises the flag of its type, which the screens poll.
/// </summary>
public class YAdsController : MonoBehaviour
{
    public static bool skipLevel;
    public static bool doubleRewards;

    /// <summary>
    /// Asks the activity to play a rewarded video: type 1 skips the level, type 2 doubles the rewards.
    /// </summary>
    public static void ShowVideo(int type, string title, string extra)
    {
        Activity().Call("showVideo", type, title, extra);
    }

    public static void HideSplash()
    {
        Activity().Call("hideSplash");
    }

    private static AndroidJavaObject Activity()
    {
        return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// Called by the activity when a video of the given type was watched.
    /// </summary>
    private void OnVideoWatched(string type)
    {
        if (type == "1")
        {
            skipLevel = true;
        }
        else if (type == "2")
        {
            doubleRewards = true;
        }
    }
}
