// Stand-in for Unity.UIWidgets' scrolling lists: ListView, GridView and ReorderableListView build
// all their items. A ScrollController keeps an offset and a max extent: a list gives its
// controller the total of its items' heights (each item's first Container or SizedBox height,
// through the widgets that hold one child; the viewport is not measured). A scroll to the end
// ([scroll N: offset/max], printed below the items; TextScreen.ScrollEnd) or an animateTo
// (finished at once, within 0..max) moves the offset and notifies the controller's listeners. A
// reorderable list's drag ([reorder N: count], below its items; TextScreen.Reorder) calls its
// onReorder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;

namespace Unity.UIWidgets.widgets
{
    public delegate Widget IndexedWidgetBuilder(BuildContext context, int index);

    public partial class ScrollPhysics
    {
    }

    public partial class NeverScrollableScrollPhysics : ScrollPhysics
    {
    }

    public partial class ScrollPosition
    {
        public float pixels { get; internal set; }
        public float maxScrollExtent { get; internal set; }
    }

    public partial class ScrollController : ChangeNotifier
    {
        public readonly ScrollPosition position = new ScrollPosition();

        public void animateTo(float to, TimeSpan duration, Curve curve) => ScrollTo(to);

        internal void ScrollTo(float to)
        {
            position.pixels = Math.Max(0, Math.Min(position.maxScrollExtent, to));
            notifyListeners();
        }
    }

    public partial class ListView : StatelessWidget
    {
        readonly ScrollController controller;
        readonly IndexedWidgetBuilder itemBuilder;
        readonly int itemCount;

        ListView(Key key, ScrollController controller, IndexedWidgetBuilder itemBuilder, int itemCount) : base(key)
        {
            this.controller = controller;
            this.itemBuilder = itemBuilder;
            this.itemCount = itemCount;
        }

        public static ListView builder(Key key = null, Axis scrollDirection = Axis.vertical, bool reverse = false,
            ScrollController controller = null, bool? primary = null, ScrollPhysics physics = null, bool shrinkWrap = false,
            EdgeInsets padding = null, float? itemExtent = null, IndexedWidgetBuilder itemBuilder = null, int? itemCount = null,
            bool addAutomaticKeepAlives = true, bool addRepaintBoundaries = true,
            DragStartBehavior dragStartBehavior = DragStartBehavior.start) =>
            new ListView(key, controller, itemBuilder, itemCount ?? 0);

        public override Widget build(BuildContext context) =>
            new ScrollList(controller, Enumerable.Range(0, itemCount).Select(i => itemBuilder(context, i)).ToList());
    }

    public partial class GridView : StatelessWidget
    {
        readonly List<Widget> children;

        GridView(Key key, List<Widget> children) : base(key)
        {
            this.children = children ?? new List<Widget>();
        }

        public static GridView count(Key key = null, Axis scrollDirection = Axis.vertical, int crossAxisCount = 0,
            EdgeInsets padding = null, float mainAxisSpacing = 0.0f, float crossAxisSpacing = 0.0f, float childAspectRatio = 1.0f,
            bool addAutomaticKeepAlives = true, bool addRepaintBoundaries = true, List<Widget> children = null,
            ScrollPhysics physics = null, bool shrinkWrap = false) =>
            new GridView(key, children);

        public override Widget build(BuildContext context) => new ScrollList(null, children);
    }

    public delegate void ReorderCallback(int oldIndex, int newIndex);

    // Its items, then [reorder N: count]. A user's drag of the item at from to the place to (both
    // counted in the list as shown) calls onReorder as a drag reports it: newIndex is counted before
    // the item is taken out, so a move down gives to + 1.
    public partial class ReorderableListView : MultiChildRenderObjectWidget
    {
        readonly ReorderCallback onReorder;

        public ReorderableListView(Key key = null, List<Widget> children = null, ReorderCallback onReorder = null)
            : base(key, children)
        {
            this.onReorder = onReorder;
        }

        internal override void Print(Element element, Printer printer)
        {
            printer.VisitChildren(element);
            printer.ItemLine(new ScreenItem { reorder = (from, to) => onReorder(from, to > from ? to + 1 : to) }, "reorder",
                children.Count.ToString(CultureInfo.InvariantCulture));
        }
    }

    // The items of a list; with a controller, the line a user scrolls it by.
    internal sealed class ScrollList : MultiChildRenderObjectWidget
    {
        readonly ScrollController controller;

        internal ScrollList(ScrollController controller, List<Widget> items) : base(null, items)
        {
            this.controller = controller;
        }

        internal override IList<Widget> Children()
        {
            if (controller != null) controller.position.maxScrollExtent = children.Sum(Height);
            return children;
        }

        static float Height(Widget item)
        {
            for (var w = item; w is SingleChildRenderObjectWidget one; w = one.child)
            {
                if (w is Container c && c.height != null) return c.height.Value;
                if (w is SizedBox b && b.height != null) return b.height.Value;
            }
            return 0;
        }

        internal override void Print(Element element, Printer printer)
        {
            printer.VisitChildren(element);
            if (controller == null) return;
            var p = controller.position;
            printer.ItemLine(new ScreenItem { scrollEnd = () => controller.ScrollTo(p.maxScrollExtent) }, "scroll",
                p.pixels.ToString(CultureInfo.InvariantCulture) + "/" + p.maxScrollExtent.ToString(CultureInfo.InvariantCulture));
        }
    }
}
