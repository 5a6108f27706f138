/*
 * Hosts the UIWidgets app with MainPage as its home and, once the first frame has been drawn,
 * calls the Android activity's hideSplash.
 */
using System;
using UnityEngine;
using Unity.UIWidgets.widgets;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.material;

namespace PageMain
{
    public class Splash : UIWidgetsPanel
    {
        protected override Widget createWidget()
        {
            // Registered before the app is returned, so it runs after the first frame that shows
            // it.
            WidgetsBinding.instance.addPostFrameCallback(FrameCallback);
            return new MaterialApp(
                 home: new MainPage(),
                 title: "hello world"
               );
        }


        public void FrameCallback(TimeSpan duration)
        {
            _hideSplash();

        }


        #region 隐藏界面
        void _hideSplash()
        {
            // The using blocks release both Java references after the call.
            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var nativeActivity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                nativeActivity.Call("hideSplash");
            }
        }
        #endregion


    }
}
