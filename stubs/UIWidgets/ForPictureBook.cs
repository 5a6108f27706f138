// Stand-in for the parts of Unity.UIWidgets that the picture-book shelf and book dialog call
// (src/PictureBook): GridView.count, which builds all its items; ClipRRect, a layout holder; the
// vertical direction of rows and columns, the tab bar's indicator size, the tab controller's first
// index and a network image's size, all held and not drawn. Parameters that existing widgets do not
// yet take come as constructor overloads in which the new parameter is required, so calls without
// it keep resolving to the constructors in the other files.
using System.Collections.Generic;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.painting
{
    public enum VerticalDirection { up, down }

    public partial class Alignment
    {
        public static readonly Alignment bottomRight = new Alignment(1, 1);
    }
}

namespace Unity.UIWidgets.widgets
{
    public partial class Column
    {
        public Column(VerticalDirection verticalDirection, Key key = null, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.start,
            MainAxisSize mainAxisSize = MainAxisSize.max, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.center,
            List<Widget> children = null) : this(key, mainAxisAlignment, mainAxisSize, crossAxisAlignment, children) { }
    }

    public partial class Row
    {
        public Row(VerticalDirection verticalDirection, Key key = null, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.start,
            MainAxisSize mainAxisSize = MainAxisSize.max, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.center,
            List<Widget> children = null) : this(key, mainAxisAlignment, mainAxisSize, crossAxisAlignment, children) { }
    }

    public partial class ClipRRect : SingleChildRenderObjectWidget
    {
        public ClipRRect(Key key = null, BorderRadius borderRadius = null, Clip clipBehavior = Clip.antiAlias, Widget child = null)
            : base(key, child) { }
    }

    // A grid of a number of columns: every item is built and printed in order.
    public partial class GridView : MultiChildRenderObjectWidget
    {
        GridView(Key key, List<Widget> children) : base(key, children) { }

        public static GridView count(Key key = null, int crossAxisCount = 0, List<Widget> children = null) =>
            new GridView(key, children);
    }

    public partial class Image
    {
        public static Image network(string src, float? width, float? height = null, BoxFit? fit = null, Key key = null) =>
            network(src, key);
    }
}

namespace Unity.UIWidgets.material
{
    public enum TabBarIndicatorSize { tab, label }

    public partial class DefaultTabController
    {
        public DefaultTabController(int initialIndex, Key key = null, int length = 0, Widget child = null) : this(key, length, child) { }
    }

    public partial class TabBar
    {
        public TabBar(TabBarIndicatorSize? indicatorSize, Key key = null, List<Widget> tabs = null, TabController controller = null,
            bool isScrollable = false, Color indicatorColor = null, float indicatorWeight = 2.0f, Color labelColor = null,
            TextStyle labelStyle = null, Color unselectedLabelColor = null)
            : this(key, tabs, controller, isScrollable, indicatorColor, indicatorWeight, labelColor, labelStyle, unselectedLabelColor) { }
    }
}
