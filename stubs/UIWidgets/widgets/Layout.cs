// Stand-in for more of Unity.UIWidgets' layout, transition and paint widgets: like the basic ones,
// they keep their child or children and nothing else; sizes, clips, offsets, turns and custom
// painters are not drawn.
using System.Collections.Generic;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.widgets
{
    public partial class SizedBox : SingleChildRenderObjectWidget
    {
        public readonly float? height;

        /// <summary>
        /// width is ignored and not stored here; the real SizedBox keeps it and sizes its child to
        /// it.
        /// </summary>
        public SizedBox(Key key = null, float? width = null, float? height = null, Widget child = null) : base(key, child)
        {
            this.height = height;
        }
    }

    public partial class Expanded : SingleChildRenderObjectWidget
    {
        /// <summary>
        /// flex is ignored here; the real Expanded passes it on to decide the child's share of free
        /// space.
        /// </summary>
        public Expanded(Key key = null, int flex = 1, Widget child = null) : base(key, child) { }
    }

    public partial class ClipRRect : SingleChildRenderObjectWidget
    {
        public ClipRRect(Key key = null, BorderRadius borderRadius = null, Clip clipBehavior = Clip.antiAlias, Widget child = null)
            : base(key, child) { }
    }

    public partial class ListBody : MultiChildRenderObjectWidget
    {
        public ListBody(Key key = null, Axis mainAxis = Axis.vertical, List<Widget> children = null) : base(key, children) { }
    }

    public partial class FractionalTranslation : SingleChildRenderObjectWidget
    {
        public FractionalTranslation(Key key = null, Offset translation = null, Widget child = null) : base(key, child) { }
    }

    public partial class SlideTransition : SingleChildRenderObjectWidget
    {
        public SlideTransition(Key key = null, Animation<Offset> position = null, Widget child = null) : base(key, child) { }
    }

    // Its children in runs; printed in order.
    public partial class Wrap : MultiChildRenderObjectWidget
    {
        public Wrap(Key key = null, float spacing = 0.0f, float runSpacing = 0.0f, List<Widget> children = null) : base(key, children) { }
    }

    public partial class RotationTransition : SingleChildRenderObjectWidget
    {
        public RotationTransition(Key key = null, Animation<float> turns = null, Widget child = null) : base(key, child) { }
    }

    public partial class CustomPaint : SingleChildRenderObjectWidget
    {
        public CustomPaint(Key key = null, CustomPainter painter = null, Widget child = null) : base(key, child) { }
    }
}
