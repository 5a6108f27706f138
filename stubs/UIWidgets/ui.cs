// Stand-in for Unity.UIWidgets.ui: colours, sizes, text enums, paints, rects, the canvas and the
// window. Plain holders; nothing is drawn on a canvas, and the window's scope does nothing, since
// callbacks from other threads are safe here without it.
using System;

namespace Unity.UIWidgets.ui
{
    public delegate void VoidCallback();

    public partial class Color
    {
        public readonly long value;

        public Color(long value)
        {
            this.value = value & 0xFFFFFFFF;
        }

        public static readonly Color white = new Color(0xFFFFFFFF);
        public static readonly Color black = new Color(0xFF000000);

        /// <summary>
        /// Unlike UIWidgets, which masks each component to its low eight bits, this stub shifts
        /// each component in unmasked, so a value outside 0 to 255 spills into its neighbour. For
        /// example, fromARGB(255, 256, 0, 0) moves red's ninth bit into the alpha byte, which is
        /// already full, and leaves red at 0, giving opaque black.
        /// </summary>
        public static Color fromARGB(int a, int r, int g, int b) => new Color(((long)a << 24) | ((long)r << 16) | ((long)g << 8) | (long)b);

        public override bool Equals(object obj) => obj is Color c && c.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public partial class Size
    {
        public readonly float width;
        public readonly float height;

        public Size(float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum TextAlign { left, right, center, justify }

    public enum TextDecorationStyle { solid, dashed }

    public enum Clip { none, hardEdge, antiAlias }

    public enum BlendMode { srcOver, srcIn }

    public enum FontStyle { normal, italic }

    public enum TextBaseline { alphabetic, ideographic }

    public enum TextDirection { rtl, ltr }

    public partial class Offset
    {
        public readonly float dx, dy;

        public Offset(float dx, float dy)
        {
            this.dx = dx;
            this.dy = dy;
        }
    }

    public partial class FontWeight
    {
    }

    public enum PaintingStyle { fill, stroke }

    public enum BlurStyle { normal, solid, outer, inner }

    public partial class MaskFilter
    {
        public readonly BlurStyle style;
        public readonly float sigma;

        MaskFilter(BlurStyle style, float sigma)
        {
            this.style = style;
            this.sigma = sigma;
        }

        public static MaskFilter blur(BlurStyle style, float sigma) => new MaskFilter(style, sigma);
    }

    public partial class Paint
    {
        /// <summary>
        /// A new Paint's color is null here, where a UIWidgets Paint starts as opaque black.
        /// </summary>
        public Color color;
        public PaintingStyle style;
        public MaskFilter maskFilter;
        public float strokeWidth;
    }

    // Held as the two points it is made from.
    public partial class Rect
    {
        public readonly Offset a, b;

        Rect(Offset a, Offset b)
        {
            this.a = a;
            this.b = b;
        }

        public static Rect fromPoints(Offset a, Offset b) => new Rect(a, b);
    }

    // What a painter draws on; nothing is drawn here, so nothing implements it.
    public partial interface Canvas
    {
        void drawCircle(Offset c, float radius, Paint paint);
        void drawArc(Rect rect, float startAngle, float sweepAngle, bool useCenter, Paint paint);
    }

    public partial class TextDecoration
    {
        readonly string name;

        TextDecoration(string name)
        {
            this.name = name;
        }

        public static readonly TextDecoration none = new TextDecoration("none");
        public static readonly TextDecoration underline = new TextDecoration("underline");

        public override string ToString() => name;
    }

    public partial class TextRange
    {
        public readonly int start;
        public readonly int end;

        public TextRange(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public static readonly TextRange empty = new TextRange(-1, -1);

        public override bool Equals(object obj) => obj is TextRange r && r.GetType() == GetType() && r.start == start && r.end == end;
        public override int GetHashCode() => start * 397 ^ end;
    }

    public partial class Window
    {
        internal static readonly Window current = new Window();

        public IDisposable getScope() => new Scope();

        sealed class Scope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
