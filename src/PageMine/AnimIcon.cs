/*
 * A stateful widget that carries an icon, a title, a duration and a tap callback for its state,
 * StateAnimIcon, to use.
 */
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace PageMine
{
    public class AnimIcon : StatefulWidget
    {
        public string title;
        public string icon;
        public int duration;

        public GestureTapCallback _callback;

        /// <summary>
        /// The key is always null here, so callers cannot supply one.
        /// </summary>
        public AnimIcon(string icon, string title, int duration, GestureTapCallback tapCallback) : base(key: null)
        {
            this.icon = icon;
            this.title = title;
            this.duration = duration;
            _callback = tapCallback;
        }

        public override State createState()
        {
            return new StateAnimIcon();
        }
    }
}
