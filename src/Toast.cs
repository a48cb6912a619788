using UnityEngine;

/// <summary>
/// Shows a short message through the Android activity.
/// </summary>
public class Toast {

    public void showToast(string message)
    {
        using (AndroidJavaClass unity_player_jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unity_player_jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivity.Call("showToast", message);
            }
        }
    }
}
