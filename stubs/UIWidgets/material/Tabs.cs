// Stand-in for Unity.UIWidgets.material's tabs: a TabController holds the selected index (animateTo
// finishes at once) and tells its listeners; each tab of a TabBar is a tappable that selects it;
// a TabBarView builds only the selected page, so pages are created and disposed as tabs change,
// and shows the error line when its controller's length is not its number of pages.
using System.Collections.Generic;
using System.Linq;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.scheduler;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.material
{
    public partial class TabController : ChangeNotifier
    {
        public readonly int length;
        int selected;

        /// <summary>
        /// vsync is ignored, and initialIndex is not checked against length, unlike UIWidgets,
        /// which asserts that it lies in 0..length-1.
        /// </summary>
        public TabController(int initialIndex = 0, int length = 0, TickerProvider vsync = null)
        {
            this.length = length;
            selected = initialIndex;
        }

        public int index => selected;

        public void animateTo(int value)
        {
            // Any value is taken, including one outside 0..length-1, which UIWidgets rejects with
            // an assertion. The change is immediate, so there is no in-between changing state as
            // there is in UIWidgets while the animation runs.
            if (value == selected) return;
            selected = value;
            notifyListeners();
        }
    }

    public partial class DefaultTabController : StatefulWidget
    {
        internal readonly int length;
        internal readonly int initialIndex;
        internal readonly Widget child;

        public DefaultTabController(Key key = null, int length = 0, int initialIndex = 0, Widget child = null) : base(key)
        {
            this.length = length;
            this.initialIndex = initialIndex;
            this.child = child;
        }

        public override State createState() => new DefaultTabControllerState();

        internal static TabController of(BuildContext context) =>
            ((Element)context).Ancestors().Select(e => e.widget).OfType<TabControllerScope>().FirstOrDefault()?.controller;
    }

    internal sealed class DefaultTabControllerState : State<DefaultTabController>
    {
        TabController controller;

        public override void initState()
        {
            base.initState();
            controller = new TabController(widget.initialIndex, widget.length);
        }

        // A new length (the app's tabs arrived) gives a new controller of that length.
        public override void didUpdateWidget(StatefulWidget oldWidget)
        {
            base.didUpdateWidget(oldWidget);
            if (widget.length == controller.length) return;
            controller.dispose();
            controller = new TabController(0, widget.length);
        }

        public override void dispose()
        {
            controller.dispose();
            base.dispose();
        }

        public override Widget build(BuildContext context) => new TabControllerScope(controller, widget.child);
    }

    internal sealed class TabControllerScope : SingleChildRenderObjectWidget
    {
        internal readonly TabController controller;

        internal TabControllerScope(TabController controller, Widget child) : base(null, child)
        {
            this.controller = controller;
        }
    }

    public enum TabBarIndicatorSize { tab, label }

    public partial class TabBar : MultiChildRenderObjectWidget
    {
        readonly TabController controller;
        readonly ValueChanged<int> onTap;

        public TabBar(Key key = null, List<Widget> tabs = null, TabController controller = null, bool isScrollable = false,
            Color indicatorColor = null, float indicatorWeight = 2.0f, Color labelColor = null, TextStyle labelStyle = null,
            Color unselectedLabelColor = null, TabBarIndicatorSize? indicatorSize = null, EdgeInsets indicatorPadding = null,
            Decoration indicator = null, EdgeInsets labelPadding = null, TextStyle unselectedLabelStyle = null,
            DragStartBehavior dragStartBehavior = DragStartBehavior.start, ValueChanged<int> onTap = null) : base(key, tabs)
        {
            this.controller = controller;
            this.onTap = onTap;
        }

        internal override void Print(Element element, Printer printer)
        {
            // With no controller and no DefaultTabController above, c is null and the error comes
            // only when a tab is tapped, whereas UIWidgets reports the missing controller when the
            // bar is built. The number of tabs is also never checked against the controller's
            // length.
            var c = controller ?? DefaultTabController.of(element);
            var i = 0;
            foreach (var tab in element.ChildElements)
            {
                var index = i++;
                printer.Tappable(new ScreenItem { tap = () => { c.animateTo(index); onTap?.Invoke(index); } }, () => printer.Visit(tab));
            }
        }
    }

    public partial class TabBarView : StatefulWidget
    {
        internal readonly List<Widget> children;
        internal readonly TabController controller;

        public TabBarView(Key key = null, List<Widget> children = null, TabController controller = null, ScrollPhysics physics = null,
            DragStartBehavior dragStartBehavior = DragStartBehavior.start) : base(key)
        {
            this.children = children ?? new List<Widget>();
            this.controller = controller;
        }

        public override State createState() => new TabBarViewState();
    }

    internal sealed class TabBarViewState : State<TabBarView>
    {
        TabController controller;

        public override void initState()
        {
            base.initState();
            Listen();
        }

        public override void didUpdateWidget(StatefulWidget oldWidget)
        {
            base.didUpdateWidget(oldWidget);
            controller.removeListener(Changed);
            Listen();
        }

        public override void dispose()
        {
            controller.removeListener(Changed);
            base.dispose();
        }

        void Listen()
        {
            controller = widget.controller ?? DefaultTabController.of(context);
            controller.addListener(Changed);
        }

        void Changed() => setState();

        public override Widget build(BuildContext context) =>
            controller.length == widget.children.Count
                ? new SelectedPage(widget.children, controller.index)
                : throw new System.InvalidOperationException("Controller's length property (" + controller.length +
                    ") does not match the number of tabs (" + widget.children.Count + ").");
    }

    // Only the selected page has an element; each page keeps its own place, so a page of the same
    // type on another tab gets a State of its own.
    internal sealed class SelectedPage : Widget
    {
        readonly List<Widget> pages;
        readonly int index;

        internal SelectedPage(List<Widget> pages, int index)
        {
            this.pages = pages;
            this.index = index;
        }

        internal override IList<Widget> Children() => pages.Select((p, i) => i == index ? p : null).ToList();
    }
}
