// Stand-in for Unity.UIWidgets.material's slider and its theme: the slider shows as
// [slider N: value]; sliding it to a value calls onChanged with that value kept within min..max.
// The theme and its shapes are held and not drawn.
using System.Globalization;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.material
{
    public enum ShowValueIndicator { onlyForDiscrete, onlyForContinuous, always, never }

    public partial class Slider : Widget
    {
        public readonly float value;
        public readonly ValueChanged<float> onChanged;
        public readonly float min, max;

        /// <summary>
        /// divisions is ignored, so a slide to 0.33 with 4 divisions passes 0.33, while UIWidgets
        /// snaps it to 0.25. A value outside min..max is also accepted without the assertion
        /// UIWidgets makes.
        /// </summary>
        public Slider(Key key = null, float value = 0, ValueChanged<float> onChanged = null, float min = 0.0f, float max = 1.0f,
            int? divisions = null, Color activeColor = null, Color inactiveColor = null) : base(key)
        {
            this.value = value;
            this.onChanged = onChanged;
            this.min = min;
            this.max = max;
        }

        internal override void Print(Element element, Printer printer)
        {
            var slide = onChanged == null ? null : new System.Action<double>(v => onChanged(System.Math.Max(min, System.Math.Min(max, (float)v))));
            printer.ItemLine(new ScreenItem { slide = slide }, "slider", value.ToString("0.##", CultureInfo.InvariantCulture));
        }
    }

    public partial class SliderTheme : SingleChildRenderObjectWidget
    {
        public readonly SliderThemeData data;

        public SliderTheme(Key key = null, SliderThemeData data = null, Widget child = null) : base(key, child)
        {
            this.data = data;
        }
    }

    public partial class SliderThemeData
    {
        public SliderThemeData(float? trackHeight = null, Color activeTrackColor = null, Color inactiveTrackColor = null,
            Color disabledActiveTrackColor = null, Color disabledInactiveTrackColor = null, Color activeTickMarkColor = null,
            Color inactiveTickMarkColor = null, Color disabledActiveTickMarkColor = null, Color disabledInactiveTickMarkColor = null,
            Color thumbColor = null, Color disabledThumbColor = null, Color overlayColor = null, Color valueIndicatorColor = null,
            SliderTrackShape trackShape = null, SliderTickMarkShape tickMarkShape = null, SliderComponentShape thumbShape = null,
            SliderComponentShape overlayShape = null, SliderComponentShape valueIndicatorShape = null,
            ShowValueIndicator? showValueIndicator = null, TextStyle valueIndicatorTextStyle = null) { }
    }

    public abstract partial class SliderTrackShape
    {
    }

    public abstract partial class SliderTickMarkShape
    {
    }

    public abstract partial class SliderComponentShape
    {
    }

    public partial class RectangularSliderTrackShape : SliderTrackShape
    {
        public RectangularSliderTrackShape(float disabledThumbGapWidth = 2.0f) { }
    }

    public partial class RoundSliderTickMarkShape : SliderTickMarkShape
    {
        public RoundSliderTickMarkShape(float? tickMarkRadius = null) { }
    }

    public partial class RoundSliderThumbShape : SliderComponentShape
    {
        public RoundSliderThumbShape(float enabledThumbRadius = 6.0f, float? disabledThumbRadius = null) { }
    }

    public partial class RoundSliderOverlayShape : SliderComponentShape
    {
        public RoundSliderOverlayShape(float overlayRadius = 16.0f) { }
    }
}
