// Stand-in for Unity.UIWidgets.cupertino's picker wheel: all its items are built, the selected one
// is shown as [picker N: item]; picking an index selects it in the scroll controller (the app's, or
// the picker's own) and calls onSelectedItemChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;

namespace Unity.UIWidgets.cupertino
{
    public partial class CupertinoPicker : StatefulWidget
    {
        internal readonly List<Widget> children;
        internal readonly FixedExtentScrollController scrollController;
        internal readonly ValueChanged<int> onSelectedItemChanged;

        /// <summary>
        /// Only children, scrollController and onSelectedItemChanged are kept. Looping is ignored,
        /// so picking never wraps past the last item as a looping UIWidgets picker does, and an
        /// index outside the list throws.
        /// </summary>
        public CupertinoPicker(Key key = null, float diameterRatio = 1.1f, Color backgroundColor = null, bool useMagnifier = false,
            float magnification = 1.0f, FixedExtentScrollController scrollController = null, float itemExtent = 0,
            ValueChanged<int> onSelectedItemChanged = null, List<Widget> children = null, bool looping = false) : base(key)
        {
            this.children = children ?? new List<Widget>();
            this.scrollController = scrollController;
            this.onSelectedItemChanged = onSelectedItemChanged;
        }

        public override State createState() => new CupertinoPickerState();
    }

    internal sealed class CupertinoPickerState : State<CupertinoPicker>
    {
        readonly FixedExtentScrollController own = new FixedExtentScrollController();

        public override Widget build(BuildContext context) => new PickerWheel(widget, widget.scrollController ?? own);

        public override void dispose()
        {
            own.dispose();
            base.dispose();
        }
    }

    internal sealed class PickerWheel : Widget
    {
        readonly CupertinoPicker picker;
        readonly FixedExtentScrollController controller;

        internal PickerWheel(CupertinoPicker picker, FixedExtentScrollController controller)
        {
            this.picker = picker;
            this.controller = controller;
        }

        internal override IList<Widget> Children() => picker.children;

        internal override void Print(Element element, Printer printer)
        {
            var items = element.ChildElements.ToList();
            var item = new ScreenItem
            {
                pick = index =>
                {
                    if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException(nameof(index), "The picker has " + items.Count + " items.");
                    controller.selectedItem = index;
                    picker.onSelectedItemChanged?.Invoke(index);
                }
            };
            var selected = controller.selectedItem;
            printer.ItemLine(item, "picker", selected >= 0 && selected < items.Count ? Printer.TextOf(items[selected]) : "");
        }
    }
}
