// Stand-in for the app's Android Java helpers that only ask the device to do something
// (com.unity3d.player.UnityPlayer's activity, com.unity.android.helper.UtilsPlayer): they record
// and print what they were asked, through Device.
using System;
using System.Collections.Generic;

namespace com.unity.android.helper
{
    public static class Device
    {
        public static readonly List<string> Calls = new List<string>();

        public static void Record(string what)
        {
            lock (Calls) Calls.Add(what);
            Console.WriteLine("[device] " + what);
        }

        public static bool WasAsked(string what)
        {
            lock (Calls) return Calls.Contains(what);
        }
    }

    public class UtilsPlayer
    {
        public static void feedback() => Device.Record("feedback");
        public static void showToast(string text) => Device.Record("toast " + text);
        public static void share(string title, string url) => Device.Record("share " + title + " " + url);
    }
}

namespace com.unity3d.player
{
    using com.unity.android.helper;

    public class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }

    public class UnityPlayerActivity
    {
        public void hideSplash() => Device.Record("hideSplash");
        public static void setIsActive(int count) => Device.Record("setIsActive " + count);
    }
}
