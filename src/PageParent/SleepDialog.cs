/*
 * Declares a stateful dialog widget that only holds an int callback and creates StateSleepDialog
 * for its state.
 */
using Unity.UIWidgets.cupertino;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Unity.UIWidgets.material;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.service;

namespace PageParent
{
    public class SleepDialog : StatefulWidget
    {
        public delegate void _OnSleepTimer(int value);
        /// <summary>
        /// Set from the constructor. It is exposed publicly for the state to use.
        /// </summary>
        public _OnSleepTimer callback;

        public SleepDialog(_OnSleepTimer callback) : base()
        {
            this.callback = callback;
        }

        public override State createState()
        {
            return new StateSleepDialog();
        }
    }
}
