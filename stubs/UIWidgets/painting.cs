// Stand-in for Unity.UIWidgets.painting: styles, insets, alignments, borders, decorations, asset
// images and text spans. Plain holders of what the app sets; only a span's text and tap recognizer
// reach the screen.
using System.Collections.Generic;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.painting
{
    public enum Axis { horizontal, vertical }

    public enum BoxFit { fill, contain, cover, fitWidth, scaleDown }

    public enum BoxShape { rectangle, circle }

    public enum BorderStyle { none, solid }

    public partial class TextStyle
    {
        public readonly bool inherit;
        public readonly Color color;
        public readonly Color backgroundColor;
        public readonly float? fontSize;
        public readonly float? height;
        public readonly TextDecoration decoration;
        public readonly Color decorationColor;
        public readonly TextDecorationStyle? decorationStyle;

        /// <summary>
        /// Keeps only the first eight arguments; fontFamily, fontStyle, foreground, background,
        /// fontWeight, letterSpacing, wordSpacing, textBaseline, decorationThickness, debugLabel
        /// and fontFamilyFallback are taken and dropped, where UIWidgets' TextStyle keeps each of
        /// them as a field.
        /// </summary>
        public TextStyle(bool inherit = true, Color color = null, Color backgroundColor = null, float? fontSize = null,
            float? height = null, TextDecoration decoration = null, Color decorationColor = null,
            TextDecorationStyle? decorationStyle = null, string fontFamily = null, FontStyle? fontStyle = null,
            Paint foreground = null, Paint background = null, FontWeight fontWeight = null, float? letterSpacing = null,
            float? wordSpacing = null, TextBaseline? textBaseline = null, float? decorationThickness = null,
            string debugLabel = null, List<string> fontFamilyFallback = null)
        {
            this.inherit = inherit;
            this.color = color;
            this.backgroundColor = backgroundColor;
            this.fontSize = fontSize;
            this.height = height;
            this.decoration = decoration;
            this.decorationColor = decorationColor;
            this.decorationStyle = decorationStyle;
        }
    }

    public partial class StrutStyle
    {
    }

    public partial class EdgeInsets
    {
        public readonly float left, top, right, bottom;

        EdgeInsets(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public bool isNonNegative => left >= 0 && top >= 0 && right >= 0 && bottom >= 0;

        public static EdgeInsets all(float value) => new EdgeInsets(value, value, value, value);

        public static EdgeInsets only(float left = 0, float top = 0, float right = 0, float bottom = 0) =>
            new EdgeInsets(left, top, right, bottom);

        public static EdgeInsets fromLTRB(float left, float top, float right, float bottom) =>
            new EdgeInsets(left, top, right, bottom);
    }

    public partial class Alignment
    {
        public readonly float x, y;

        public Alignment(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly Alignment center = new Alignment(0, 0);
        public static readonly Alignment topLeft = new Alignment(-1, -1);
        public static readonly Alignment topCenter = new Alignment(0, -1);
        public static readonly Alignment bottomRight = new Alignment(1, 1);
        public static readonly Alignment centerLeft = new Alignment(-1, 0);
        public static readonly Alignment topRight = new Alignment(1, -1);
        public static readonly Alignment bottomCenter = new Alignment(0, 1);
        public static readonly Alignment centerRight = new Alignment(1, 0);
    }

    public partial class BorderRadius
    {
        /// <summary>
        /// One length for all four corners, where UIWidgets' BorderRadius keeps a Radius for each
        /// corner.
        /// </summary>
        public readonly float radius;

        BorderRadius(float radius)
        {
            this.radius = radius;
        }

        public static BorderRadius all(float radius) => new BorderRadius(radius);

        // Held as the radius of the first corner given.
        public static BorderRadius only(float? topLeft = null, float? topRight = null, float? bottomRight = null,
            float? bottomLeft = null) => new BorderRadius(topLeft ?? topRight ?? bottomRight ?? bottomLeft ?? 0);
    }

    public partial class BorderSide
    {
        public readonly Color color;
        public readonly float width;
        public readonly BorderStyle style;

        public BorderSide(Color color = null, float width = 1.0f, BorderStyle style = BorderStyle.solid)
        {
            this.color = color;
            this.width = width;
            this.style = style;
        }
    }

    public partial class Border
    {
        public readonly BorderSide side;

        // Held as the first side given.
        public Border(BorderSide top = null, BorderSide right = null, BorderSide bottom = null, BorderSide left = null)
        {
            side = top ?? right ?? bottom ?? left;
        }

        public static Border all(Color color = null, float width = 1.0f, BorderStyle style = BorderStyle.solid) =>
            new Border(new BorderSide(color, width, style));
    }

    public abstract partial class Decoration
    {
    }

    public abstract partial class Gradient
    {
    }

    public partial class LinearGradient : Gradient
    {
        /// <summary>
        /// begin, end and colors are taken and dropped, where UIWidgets' LinearGradient keeps them
        /// to paint with.
        /// </summary>
        public LinearGradient(Alignment begin = null, Alignment end = null, List<Color> colors = null) { }
    }

    // A corner's radius, held as its length.
    public partial class Radius
    {
        readonly float x;

        Radius(float x)
        {
            this.x = x;
        }

        public static Radius circular(float radius) => new Radius(radius);

        /// <summary>
        /// A conversion that UIWidgets' Radius does not offer: there a radius keeps separate x and
        /// y lengths, and circular gives both the same value.
        /// </summary>
        public static implicit operator float(Radius r) => r.x;
    }

    public partial class BoxDecoration : Decoration
    {
        public readonly Color color;
        public readonly Border border;
        public readonly BorderRadius borderRadius;
        public readonly BoxShape shape;

        /// <summary>
        /// gradient is taken and dropped, where UIWidgets' BoxDecoration keeps it as a field.
        /// </summary>
        public BoxDecoration(Color color = null, Border border = null, BorderRadius borderRadius = null,
            BoxShape shape = BoxShape.rectangle, Gradient gradient = null)
        {
            this.color = color;
            this.border = border;
            this.borderRadius = borderRadius;
            this.shape = shape;
        }
    }

    public abstract partial class ShapeBorder
    {
    }

    public partial class RoundedRectangleBorder : ShapeBorder
    {
        public readonly BorderSide side;
        public readonly BorderRadius borderRadius;

        public RoundedRectangleBorder(BorderSide side = null, BorderRadius borderRadius = null)
        {
            this.side = side;
            this.borderRadius = borderRadius;
        }
    }

    public abstract partial class ImageProvider
    {
    }

    // An image of the app's Resources folder, by name.
    public partial class AssetImage : ImageProvider
    {
        public readonly string assetName;

        public AssetImage(string assetName)
        {
            this.assetName = assetName;
        }
    }

    // A run of text with its own style, children, and the recognizer a tap on it goes to.
    public partial class TextSpan
    {
        public readonly string text;
        public readonly TextStyle style;
        public readonly List<TextSpan> children;
        public readonly GestureRecognizer recognizer;

        public TextSpan(string text = "", TextStyle style = null, List<TextSpan> children = null, GestureRecognizer recognizer = null)
        {
            this.text = text;
            this.style = style;
            this.children = children;
            this.recognizer = recognizer;
        }
    }
}
