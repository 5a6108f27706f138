// Stand-in for Unity.UIWidgets.rendering: the layout enums and constraints the app passes, and the
// custom painter. Nothing is laid out or painted; these are held and ignored.
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.rendering
{
    public enum MainAxisAlignment { start, end, center, spaceBetween, spaceAround, spaceEvenly }

    public enum CrossAxisAlignment { start, end, center, stretch, baseline }

    public enum MainAxisSize { min, max }

    public enum VerticalDirection { up, down }

    public enum Overflow { visible, clip }

    public enum StackFit { loose, expand }

    public enum TextOverflow { clip, ellipsis }

    public partial class BoxConstraints
    {
        public readonly float minWidth, maxWidth, minHeight, maxHeight;

        public BoxConstraints(float minWidth = 0, float maxWidth = float.PositiveInfinity, float minHeight = 0,
            float maxHeight = float.PositiveInfinity)
        {
            this.minWidth = minWidth;
            this.maxWidth = maxWidth;
            this.minHeight = minHeight;
            this.maxHeight = maxHeight;
        }
    }

    public partial interface CustomPainter
    {
        void paint(Canvas canvas, Size size);
        bool shouldRepaint(CustomPainter oldDelegate);
    }

    public abstract partial class AbstractCustomPainter : CustomPainter
    {
        public abstract void paint(Canvas canvas, Size size);
        public abstract bool shouldRepaint(CustomPainter oldDelegate);
    }
}
