// Stand-in for the app's Android sign-in helper com.unity.android.helper.log.LogUtil (the QQ,
// WeChat and Huawei sign-in services): nobody is signed in until a sign-in, which signs in as
// this machine's user name; the results go back through the app's proxy.
using System;
using UnityEngine;

namespace com.unity.android.helper.log
{
    public class LogUtil
    {
        static string signedIn;

        public static void checkLogState(AndroidJavaProxy callback)
        {
            if (signedIn == null) callback.Invoke("onLogFailed", new object[] { "not signed in" });
            else callback.Invoke("onLogSuccess", new object[] { signedIn, "" });
        }

        static void SignIn(string service, AndroidJavaProxy callback)
        {
            signedIn = Environment.UserName;
            Device.Record("sign in " + service);
            callback.Invoke("onLogSuccess", new object[] { signedIn, "" });
        }

        public static void logQQ(AndroidJavaProxy callback) => SignIn("QQ", callback);
        public static void logWeChat(AndroidJavaProxy callback) => SignIn("WeChat", callback);
        public static void logHuaWei(AndroidJavaProxy callback) => SignIn("HuaWei", callback);

        public static void logOut(AndroidJavaProxy callback)
        {
            signedIn = null;
            callback.Invoke("onLogFailed", new object[] { "signed out" });
        }
    }
}
