// Stand-in for Unity.UIWidgets.engine: the UIWidgetsPanel, a MonoBehaviour whose createWidget() is
// mounted as the root when the panel is enabled, and the text screen that shows it: TextScreen
// prints the mounted root's visible routes and acts on their numbered items as a user would.
using System;
using System.Linq;
using Unity.UIWidgets.widgets;
using UnityEngine;

namespace Unity.UIWidgets.engine
{
    public partial class UIWidgetsPanel : MonoBehaviour
    {
        protected virtual Widget createWidget() => null;

        protected virtual void OnEnable() => TextScreen.Mount(createWidget());
    }

    public static class TextScreen
    {
        static Printer last;

        // Builds the root at once, replacing (and disposing) what was mounted before.
        public static void Mount(Widget root)
        {
            BuildOwner.Mount(root);
            last = null;
        }

        public static string Print()
        {
            lock (BuildOwner.Gate)
            {
                last = new Printer();
                last.Visit(BuildOwner.Root);
                return last.ToString();
            }
        }

        // The number of the first numbered item whose line contains the text; -1 when none does.
        public static int Find(string text)
        {
            Print();
            return last.Find(text);
        }

        // Actions use the numbers of the last print, as a user reads them off the screen.
        static void Act<T>(int n, string what, Func<ScreenItem, T> action, Action<T> run) where T : class
        {
            if (last == null) Print();
            var a = action(last.Item(n));
            if (a == null) throw new InvalidOperationException("Item " + n + " cannot be " + what + ".");
            run(a);
        }

        public static void Tap(int n) => Act(n, "tapped", i => i.tap, a => a());
        public static void Type(int n, string text) => Act(n, "typed into", i => i.type, a => a(text));
        public static void Submit(int n) => Act(n, "submitted", i => i.submit, a => a());
        public static void Switch(int n) => Act(n, "switched", i => i.toggle, a => a());
        public static void Slide(int n, double value) => Act(n, "slid", i => i.slide, a => a(value));
        public static void Pick(int n, int index) => Act(n, "picked from", i => i.pick, a => a(index));
        public static void Reorder(int n, int from, int to) => Act(n, "reordered", i => i.reorder, a => a(from, to));
        public static void ScrollEnd(int n) => Act(n, "scrolled", i => i.scrollEnd, a => a());

        // The system back press, given to the app's (outermost) navigator.
        public static void Back()
        {
            var nav = BuildOwner.Root?.Descendants().OfType<StatefulElement>().Select(e => e.state).OfType<NavigatorState>().FirstOrDefault();
            nav?.Back();
        }
    }
}
