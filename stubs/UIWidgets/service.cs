// Stand-in for Unity.UIWidgets.service: the editing value of a text field (text, selection,
// composing range) and keyboard types.
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.service
{
    public partial class TextInputType
    {
        readonly string name;

        TextInputType(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Only these two kinds exist here, where UIWidgets' TextInputType also offers others, such
        /// as multiline.
        /// </summary>
        public static readonly TextInputType number = new TextInputType("number");
        public static readonly TextInputType text = new TextInputType("text");

        public override string ToString() => name;
    }

    public partial class TextSelection : TextRange
    {
        TextSelection(int baseOffset, int extentOffset) : base(baseOffset, extentOffset) { }

        public static TextSelection collapsed(int offset) => new TextSelection(offset, offset);
    }

    public partial class TextEditingValue
    {
        public readonly string text;
        public readonly TextSelection selection;
        public readonly TextRange composing;

        public TextEditingValue(string text = "", TextSelection selection = null, TextRange composing = null)
        {
            this.text = text ?? "";
            this.selection = selection ?? TextSelection.collapsed(-1);
            this.composing = composing ?? TextRange.empty;
        }

        public static readonly TextEditingValue empty = new TextEditingValue();

        public TextEditingValue copyWith(string text = null, TextSelection selection = null, TextRange composing = null) =>
            new TextEditingValue(text ?? this.text, selection ?? this.selection, composing ?? this.composing);

        public override bool Equals(object obj) =>
            obj is TextEditingValue v && v.text == text && Equals(v.selection, selection) && Equals(v.composing, composing);

        public override int GetHashCode() => text.GetHashCode();
    }
}
