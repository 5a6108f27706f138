// Stand-in for UIWidgets' rendering, as text: the visible routes are walked and printed one line
// per visible leaf (a text, [image name], [input N: text], [switch N: on|off], [slider N: value],
// [picker N: item], below a scrolling list's items [scroll N: offset/max], and below a reorderable
// list's [reorder N: count]); the lines of something tappable start with <N>. Numbers count from
// 1 in the order of the print, so they are stable within one print. A route under a dialog is
// shown without numbers: the dialog's barrier keeps a user from acting on it.
using System;
using System.Collections.Generic;

namespace Unity.UIWidgets.widgets
{
    // What a numbered item does when a user acts on it; a null action is one it does not take.
    internal sealed class ScreenItem
    {
        internal Action tap;
        internal Action<string> type;
        internal Action submit;
        internal Action toggle;
        internal Action<double> slide;
        internal Action<int> pick;
        internal Action<int, int> reorder;
        internal Action scrollEnd;
    }

    internal sealed class Printer
    {
        readonly List<string> texts = new List<string>();
        readonly List<string> shown = new List<string>();
        readonly List<int> numbers = new List<int>();
        readonly List<ScreenItem> items = new List<ScreenItem> { null };
        readonly Stack<int> tappables = new Stack<int>();

        // While set, what is printed is under a dialog and gets no numbers.
        internal bool covered;

        internal void Visit(Element element)
        {
            if (element != null) element.widget.Print(element, this);
        }

        internal void VisitChildren(Element element)
        {
            foreach (var c in element.ChildElements) Visit(c);
        }

        int Number(ScreenItem item)
        {
            if (covered) return 0;
            items.Add(item);
            return items.Count - 1;
        }

        // A text, one line per line of it; inside a tappable each line carries the tappable's number.
        internal void Line(string text)
        {
            var n = tappables.Count > 0 ? tappables.Peek() : 0;
            foreach (var raw in (text ?? "").Split('\n'))
            {
                var t = raw.Trim();
                if (t.Length == 0) continue;
                texts.Add(t);
                shown.Add(n > 0 ? "<" + n + "> " + t : t);
                numbers.Add(n);
            }
        }

        // A line that shows an item and its value itself, such as "[switch 3: on]".
        internal void ItemLine(ScreenItem item, string kind, string value)
        {
            var n = Number(item);
            var text = "[" + kind + (n > 0 ? " " + n : "") + ": " + value + "]";
            texts.Add(text);
            shown.Add(text);
            numbers.Add(n);
        }

        internal void Tappable(ScreenItem item, Action content)
        {
            var n = Number(item);
            if (n == 0)
            {
                content();
                return;
            }
            var before = texts.Count;
            tappables.Push(n);
            content();
            tappables.Pop();
            if (texts.Count > before) return;
            texts.Add("");
            shown.Add("<" + n + ">");
            numbers.Add(n);
        }

        // The text of a subtree on one line, for an item that shows its choice (a picker).
        internal static string TextOf(Element element)
        {
            var p = new Printer { covered = true };
            p.Visit(element);
            return string.Join(" ", p.texts);
        }

        internal int Find(string text)
        {
            for (var i = 0; i < texts.Count; i++)
                if (numbers[i] > 0 && texts[i].Contains(text)) return numbers[i];
            return -1;
        }

        internal ScreenItem Item(int n)
        {
            if (n < 1 || n >= items.Count) throw new ArgumentException("There is no item " + n + " on the screen.");
            return items[n];
        }

        public override string ToString() => string.Join("\n", shown);
    }
}
