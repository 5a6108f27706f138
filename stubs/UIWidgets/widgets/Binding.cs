// Stand-in for Unity.UIWidgets.widgets.WidgetsBinding: a post-frame callback runs once, after
// the next frame.
using System;
using Unity.UIWidgets.scheduler;
using UnityEngine;

namespace Unity.UIWidgets.widgets
{
    public partial class WidgetsBinding
    {
        public static readonly WidgetsBinding instance = new WidgetsBinding();

        public void addPostFrameCallback(FrameCallback callback)
        {
            Action once = null;
            once = () =>
            {
                EngineLoop.Frame -= once;
                callback(TimeSpan.FromSeconds(Time.time));
            };
            EngineLoop.Frame += once;
        }
    }
}
