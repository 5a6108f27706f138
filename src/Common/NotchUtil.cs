/*
 * Asks an Android Java helper, created through Unity's JNI bridge and disposed after the call,
 * whether the screen has a notch.
 */
using UnityEngine;

namespace Common
{
    public class NotchUtil
    {
        public static bool _IsNotch()
        {
            using (AndroidJavaObject jo =
                new AndroidJavaObject("com.unity.android.helper.internet.UnityBroadcastHelper"))
            {
                return jo.Call<bool>("hasNotch");
            }
        }
    }
}
