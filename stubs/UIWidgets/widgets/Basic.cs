// Stand-in for Unity.UIWidgets' basic widgets. Layout widgets keep their child or children and
// nothing else; Text, RichText and Image print themselves; GestureDetector makes what it holds a
// tappable; Offstage builds its child but keeps it off the screen. Image.asset looks its name up in
// the app's Resources folder beside the program; Image.network fetches nothing. Container and Row
// make the checks UIWidgets makes of their arguments.
using System;
using System.Collections.Generic;
using System.IO;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using FilterMode = UnityEngine.FilterMode;

namespace Unity.UIWidgets.widgets
{
    // A widget that holds one child.
    public abstract partial class SingleChildRenderObjectWidget : Widget
    {
        public readonly Widget child;

        protected SingleChildRenderObjectWidget(Key key = null, Widget child = null) : base(key)
        {
            this.child = child;
        }

        internal override IList<Widget> Children() => new[] { child };
    }

    // A widget that holds a list of children.
    public abstract partial class MultiChildRenderObjectWidget : Widget
    {
        public readonly List<Widget> children;

        protected MultiChildRenderObjectWidget(Key key = null, List<Widget> children = null) : base(key)
        {
            this.children = children ?? new List<Widget>();
        }

        internal override IList<Widget> Children() => children;
    }

    public partial class Container : SingleChildRenderObjectWidget
    {
        public readonly float? height;

        public Container(Key key = null, Alignment alignment = null, EdgeInsets padding = null, Color color = null,
            Decoration decoration = null, float? width = null, float? height = null, BoxConstraints constraints = null,
            EdgeInsets margin = null, Widget child = null) : base(key, child)
        {
            // UIWidgets' own checks: one of color and decoration, and no negative insets.
            if (color != null && decoration != null)
                throw new AssertionError("Cannot provide both a color and a decoration");
            if (padding != null && !padding.isNonNegative || margin != null && !margin.isNonNegative)
                throw new AssertionError("Container's padding and margin must not be negative");
            this.height = height;
        }
    }

    public partial class Center : SingleChildRenderObjectWidget
    {
        public Center(Key key = null, Widget child = null) : base(key, child) { }
    }

    public partial class ClipOval : SingleChildRenderObjectWidget
    {
        public ClipOval(Key key = null, Widget child = null) : base(key, child) { }
    }

    public partial class PreferredSize : SingleChildRenderObjectWidget
    {
        public readonly Size preferredSize;

        public PreferredSize(Key key = null, Widget child = null, Size preferredSize = null) : base(key, child)
        {
            this.preferredSize = preferredSize;
        }
    }

    public partial class SingleChildScrollView : SingleChildRenderObjectWidget
    {
        public SingleChildScrollView(Key key = null, Axis scrollDirection = Axis.vertical, Widget child = null) : base(key, child) { }
    }

    public partial class Positioned : SingleChildRenderObjectWidget
    {
        public Positioned(Widget child = null, Key key = null, float? left = null, float? top = null, float? right = null,
            float? bottom = null) : base(key, child) { }
    }

    public partial class Row : MultiChildRenderObjectWidget
    {
        public Row(Key key = null, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.start,
            MainAxisSize mainAxisSize = MainAxisSize.max, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.center,
            List<Widget> children = null, VerticalDirection verticalDirection = VerticalDirection.down,
            TextBaseline? textBaseline = null, TextDirection? textDirection = null) : base(key, children)
        {
            if (crossAxisAlignment == CrossAxisAlignment.baseline && textBaseline == null)
                throw new AssertionError("A baseline alignment needs a textBaseline");
        }
    }

    public partial class Column : MultiChildRenderObjectWidget
    {
        /// <summary>
        /// Unlike Row, this stub accepts a baseline crossAxisAlignment with no textBaseline and
        /// takes no textBaseline argument at all, where UIWidgets' Column makes the same check as
        /// its Row.
        /// </summary>
        public Column(Key key = null, MainAxisAlignment mainAxisAlignment = MainAxisAlignment.start,
            MainAxisSize mainAxisSize = MainAxisSize.max, CrossAxisAlignment crossAxisAlignment = CrossAxisAlignment.center,
            List<Widget> children = null, VerticalDirection verticalDirection = VerticalDirection.down) : base(key, children) { }
    }

    public partial class Stack : MultiChildRenderObjectWidget
    {
        public Stack(Key key = null, Alignment alignment = null, StackFit fit = StackFit.loose, Overflow overflow = Overflow.clip,
            List<Widget> children = null) : base(key, children) { }
    }

    public partial class Offstage : SingleChildRenderObjectWidget
    {
        public readonly bool offstage;

        public Offstage(Key key = null, bool offstage = true, Widget child = null) : base(key, child)
        {
            this.offstage = offstage;
        }

        internal override void Print(Element element, Printer printer)
        {
            if (!offstage) printer.VisitChildren(element);
        }
    }

    public partial class GestureDetector : SingleChildRenderObjectWidget
    {
        public readonly GestureTapCallback onTap;

        public GestureDetector(Key key = null, Widget child = null, GestureTapCallback onTap = null) : base(key, child)
        {
            this.onTap = onTap;
        }

        internal override void Print(Element element, Printer printer)
        {
            if (onTap == null) printer.VisitChildren(element);
            else printer.Tappable(new ScreenItem { tap = () => onTap() }, () => printer.VisitChildren(element));
        }
    }

    public partial class Text : Widget
    {
        public readonly string data;
        public readonly TextStyle style;

        public Text(string data, Key key = null, TextStyle style = null, TextAlign? textAlign = null, bool? softWrap = null,
            TextOverflow? overflow = null, int? maxLines = null, StrutStyle strutStyle = null) : base(key)
        {
            this.data = data;
            this.style = style;
        }

        internal override void Print(Element element, Printer printer) => printer.Line(data);
    }

    // Its spans print in order; a span with a tap recognizer is a tappable of its own.
    public partial class RichText : Widget
    {
        public readonly TextSpan text;

        /// <summary>
        /// A null text is accepted here and prints one empty line, where UIWidgets' RichText
        /// asserts that text is given.
        /// </summary>
        public RichText(Key key = null, TextSpan text = null) : base(key)
        {
            this.text = text;
        }

        internal override void Print(Element element, Printer printer)
        {
            var plain = "";
            void Walk(TextSpan span)
            {
                if (span == null) return;
                if (span.recognizer is TapGestureRecognizer tap && tap.onTap != null)
                {
                    printer.Line(plain);
                    plain = "";
                    printer.Tappable(new ScreenItem { tap = () => tap.onTap() }, () => printer.Line(span.text));
                }
                else plain += span.text;
                if (span.children != null)
                    foreach (var c in span.children) Walk(c);
            }
            Walk(text);
            printer.Line(plain);
        }
    }

    public partial class Image : Widget
    {
        readonly string shown;

        Image(string shown, Key key) : base(key)
        {
            this.shown = shown;
        }

        static string ResourcesFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        static bool InResources(string name)
        {
            var path = Path.Combine(ResourcesFolder, name);
            var folder = Path.GetDirectoryName(path);
            return File.Exists(path) || Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0;
        }

        static string Shown(string name) => InResources(name) ? "[" + name + "]" : "[missing image " + name + "]";

        // Shows an AssetImage as Image.asset shows its name.
        public Image(Key key = null, ImageProvider image = null, float? width = null, float? height = null)
            : this(Shown(((AssetImage)image).assetName), key) { }

        public static Image asset(string name, Key key = null, float? width = null, float? height = null, BoxFit? fit = null,
            Alignment alignment = null, float scale = 1.0f, BlendMode? colorBlendMode = null) => new Image(Shown(name), key);

        public static Image network(string url, Key key = null, float? width = null, float? height = null, BoxFit? fit = null,
            BlendMode? colorBlendMode = null, FilterMode filterMode = FilterMode.Bilinear) => new Image("[" + url + "]", key);

        internal override void Print(Element element, Printer printer) => printer.Line(shown);
    }
}
