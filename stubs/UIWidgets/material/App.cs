// Stand-in for Unity.UIWidgets.material's app, page scaffold, palette and dialogs: MaterialApp puts
// its home page in a Navigator; showDialog pushes a dialog route (not opaque, so the page under it
// stays on the screen) above the current one on the app's navigator.
using System.Collections.Generic;
using RSG;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.material
{
    public partial class MaterialApp : StatelessWidget
    {
        readonly Widget home;

        public MaterialApp(Key key = null, Widget home = null, string title = "") : base(key)
        {
            this.home = home;
        }

        public override Widget build(BuildContext context) => new Navigator(new HomeRoute(home));
    }

    public partial class Scaffold : Widget
    {
        readonly Widget appBar;
        readonly Widget body;

        // Only the app bar and body are shown; the other parts (which the app leaves empty) are not.
        public Scaffold(Key key = null, Widget appBar = null, Widget body = null, Widget floatingActionButton = null,
            FloatingActionButtonLocation floatingActionButtonLocation = null,
            FloatingActionButtonAnimator floatingActionButtonAnimator = null, List<Widget> persistentFooterButtons = null,
            Widget drawer = null, Widget endDrawer = null, Widget bottomNavigationBar = null, Widget bottomSheet = null,
            Color backgroundColor = null, bool? resizeToAvoidBottomPadding = null, bool? resizeToAvoidBottomInset = null,
            bool primary = true, DragStartBehavior drawerDragStartBehavior = DragStartBehavior.start) : base(key)
        {
            this.appBar = appBar;
            this.body = body;
        }

        internal override IList<Widget> Children() => new[] { appBar, body };
    }

    public abstract partial class FloatingActionButtonLocation
    {
    }

    public abstract partial class FloatingActionButtonAnimator
    {
    }

    public static partial class Colors
    {
        public static readonly Color white = new Color(0xFFFFFFFF);
        public static readonly Color black = new Color(0xFF000000);
        public static readonly Color transparent = new Color(0x00000000);
    }

    internal sealed class DialogRoute : Route
    {
        readonly WidgetBuilder builder;
        internal readonly bool barrierDismissible;

        internal DialogRoute(WidgetBuilder builder, bool barrierDismissible)
        {
            this.builder = builder;
            this.barrierDismissible = barrierDismissible;
        }

        internal override bool opaque => false;

        internal override Widget BuildPage(BuildContext context) => builder(context);
    }

    public static partial class DialogUtils
    {
        public static IPromise<object> showDialog(BuildContext context = null, bool barrierDismissible = true, WidgetBuilder builder = null) =>
            Navigator.of(context, rootNavigator: true).push(new DialogRoute(builder, barrierDismissible));
    }
}
