// Stand-in for Unity.UIWidgets' page route and general dialog: MaterialPageRoute is an opaque
// route whose page its builder makes; showGeneralDialog pushes a dialog route (not opaque) whose
// page is the page builder's, wrapped by the transition builder. Transitions finish at once: both
// builders get an animation already at its end (1).
using System;
using RSG;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.widgets
{
    public delegate Widget RoutePageBuilder(BuildContext context, Animation<float> animation, Animation<float> secondaryAnimation);

    public delegate Widget RouteTransitionsBuilder(BuildContext context, Animation<float> animation,
        Animation<float> secondaryAnimation, Widget child);
}

namespace Unity.UIWidgets.material
{
    public partial class MaterialPageRoute : Route
    {
        readonly WidgetBuilder builder;

        public MaterialPageRoute(WidgetBuilder builder = null)
        {
            this.builder = builder;
        }

        internal override Widget BuildPage(BuildContext context) => builder(context);
    }

    internal sealed class FinishedAnimation : Animation<float>
    {
        internal static readonly FinishedAnimation instance = new FinishedAnimation();

        public override float value => 1f;
        public override AnimationStatus status => AnimationStatus.completed;
    }

    public static partial class DialogUtils
    {
        public static IPromise<object> showGeneralDialog(BuildContext context = null, RoutePageBuilder pageBuilder = null,
            bool barrierDismissible = false, string barrierLabel = null, TimeSpan? transitionDuration = null,
            RouteTransitionsBuilder transitionBuilder = null)
        {
            var done = FinishedAnimation.instance;
            return showDialog(context, barrierDismissible, c =>
            {
                var page = pageBuilder(c, done, done);
                return transitionBuilder == null ? page : transitionBuilder(c, done, done, page);
            });
        }
    }
}
