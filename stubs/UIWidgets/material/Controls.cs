// Stand-in for Unity.UIWidgets.material's controls: Switch ([switch N: on|off], switching calls
// onChanged with the other value), FlatButton (a tappable calling onPressed) and TextField
// ([input N: text]; typing sets the controller's text and calls onChanged, submitting calls
// onSubmitted), with the decorations the app passes, which are held and not drawn.
using System.Collections.Generic;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.material
{
    public enum MaterialTapTargetSize { padded, shrinkWrap }

    public partial class Switch : Widget
    {
        public readonly bool value;
        public readonly ValueChanged<bool?> onChanged;

        /// <summary>
        /// The colour arguments are ignored, so on and off differ only in the printed text.
        /// </summary>
        public Switch(Key key = null, bool value = false, ValueChanged<bool?> onChanged = null, Color activeColor = null,
            Color activeTrackColor = null, Color inactiveThumbColor = null, Color inactiveTrackColor = null) : base(key)
        {
            this.value = value;
            this.onChanged = onChanged;
        }

        internal override void Print(Element element, Printer printer)
        {
            var toggle = onChanged == null ? null : new System.Action(() => onChanged(!value));
            printer.ItemLine(new ScreenItem { tap = toggle, toggle = toggle }, "switch", value ? "on" : "off");
        }
    }

    public partial class FlatButton : SingleChildRenderObjectWidget
    {
        public readonly VoidCallback onPressed;

        public FlatButton(Key key = null, VoidCallback onPressed = null, Color textColor = null, Color color = null,
            Color splashColor = null, ShapeBorder shape = null, Clip clipBehavior = Clip.none,
            MaterialTapTargetSize? materialTapTargetSize = null, Widget child = null) : base(key, child)
        {
            this.onPressed = onPressed;
        }

        internal override void Print(Element element, Printer printer)
        {
            if (onPressed == null) printer.VisitChildren(element);
            else printer.Tappable(new ScreenItem { tap = () => onPressed() }, () => printer.VisitChildren(element));
        }
    }

    public abstract partial class InputBorder : ShapeBorder
    {
        public static readonly InputBorder none = new UnderlineInputBorder(new BorderSide(style: BorderStyle.none));
    }

    public partial class UnderlineInputBorder : InputBorder
    {
        public readonly BorderSide borderSide;

        public UnderlineInputBorder(BorderSide borderSide = null)
        {
            this.borderSide = borderSide;
        }
    }

    public partial class InputDecoration
    {
        public readonly string hintText;

        /// <summary>
        /// Only hintText is kept, and TextField does not keep the decoration at all. An empty field
        /// therefore prints no hint, unlike UIWidgets, which shows the hint text while the field is
        /// empty.
        /// </summary>
        public InputDecoration(InputBorder focusedBorder = null, InputBorder enabledBorder = null, InputBorder border = null,
            EdgeInsets contentPadding = null, string hintText = null, TextStyle hintStyle = null)
        {
            this.hintText = hintText;
        }
    }

    public partial class TextField : StatefulWidget
    {
        public readonly TextEditingController controller;
        public readonly ValueChanged<string> onChanged;
        public readonly ValueChanged<string> onSubmitted;

        public TextField(Key key = null, TextEditingController controller = null, TextInputType keyboardType = null,
            TextStyle style = null, TextAlign? textAlign = null, int? maxLines = 1, Color cursorColor = null,
            InputDecoration decoration = null, ValueChanged<string> onChanged = null, ValueChanged<string> onSubmitted = null,
            float cursorWidth = 2.0f) : base(key)
        {
            this.controller = controller;
            this.onChanged = onChanged;
            this.onSubmitted = onSubmitted;
        }

        public override State createState() => new TextFieldState();
    }

    // Without a controller from the app, the field keeps its own.
    internal sealed class TextFieldState : State<TextField>
    {
        readonly TextEditingController own = new TextEditingController();

        public override Widget build(BuildContext context) => new InputLine(widget.controller ?? own, widget);

        public override void dispose()
        {
            own.dispose();
            base.dispose();
        }
    }

    internal sealed class InputLine : Widget
    {
        readonly TextEditingController controller;
        readonly TextField field;

        internal InputLine(TextEditingController controller, TextField field)
        {
            this.controller = controller;
            this.field = field;
        }

        internal override void Print(Element element, Printer printer)
        {
            printer.ItemLine(new ScreenItem
            {
                type = text =>
                {
                    // onChanged is called on every type command, even when the text stays the
                    // same, unlike UIWidgets, which calls it only when the text changes.
                    controller.text = text;
                    field.onChanged?.Invoke(text);
                },
                submit = () => field.onSubmitted?.Invoke(controller.text)
            }, "input", controller.text);
        }
    }
}
