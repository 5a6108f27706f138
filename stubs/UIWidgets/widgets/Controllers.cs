// Stand-in for Unity.UIWidgets' controllers of editable text and of picker wheels: they hold the
// text or the selected item and notify their listeners when it changes.
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.service;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.widgets
{
    public partial class TextEditingController : ChangeNotifier
    {
        TextEditingValue current = TextEditingValue.empty;

        // Listeners hear of a change only, so a listener may write back the value it was given.
        public TextEditingValue value
        {
            get => current;
            set
            {
                if (Equals(current, value)) return;
                current = value;
                notifyListeners();
            }
        }

        public string text
        {
            get => current.text;
            set => this.value = current.copyWith(value ?? "", TextSelection.collapsed(-1), TextRange.empty);
        }
    }

    public partial class FixedExtentScrollController : ChangeNotifier
    {
        int selected;

        public FixedExtentScrollController(int initialItem = 0)
        {
            selected = initialItem;
        }

        public int selectedItem
        {
            get => selected;
            internal set
            {
                if (selected == value) return;
                selected = value;
                notifyListeners();
            }
        }
    }
}
