// Stand-in for Unity.UIWidgets' widget framework: widgets, the element tree that keeps each State
// while the same widget type and key stay at the same place, and the frame. setState may be called
// from any thread: it runs its function under the tree's lock and marks the element dirty; dirty
// elements rebuild on the main thread in the next UIWidgets frame (EngineLoop.Frame).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.scheduler;
using Unity.UIWidgets.ui;
using UnityEngine;

namespace Unity.UIWidgets.widgets
{
    public partial interface BuildContext
    {
    }

    public delegate Widget WidgetBuilder(BuildContext context);

    public abstract partial class Widget
    {
        public readonly Key key;

        protected Widget(Key key = null)
        {
            this.key = key;
        }

        internal static readonly Widget[] None = new Widget[0];

        internal virtual Element CreateElement() => new ChildrenElement(this);

        // The widgets built below this one, in order; a null entry is a place with nothing built.
        internal virtual IList<Widget> Children() => None;

        // Writes this widget onto the text screen: by default, what is below it.
        internal virtual void Print(Element element, Printer printer) => printer.VisitChildren(element);

        internal static bool CanUpdate(Widget a, Widget b) => a.GetType() == b.GetType() && Equals(a.key, b.key);
    }

    public abstract partial class StatelessWidget : Widget
    {
        protected StatelessWidget(Key key = null) : base(key) { }

        public abstract Widget build(BuildContext context);

        internal override Element CreateElement() => new StatelessElement(this);
    }

    public abstract partial class StatefulWidget : Widget
    {
        protected StatefulWidget(Key key = null) : base(key) { }

        public abstract State createState();

        internal override Element CreateElement() => new StatefulElement(this);
    }

    public abstract partial class State
    {
        internal StatefulElement element;
        internal StatefulWidget current;

        public BuildContext context => element;
        public bool mounted => element != null;

        public virtual void initState() { }
        public virtual void didChangeDependencies() { }
        public virtual void didUpdateWidget(StatefulWidget oldWidget) { }
        public virtual void deactivate() { }
        public virtual void dispose() { }

        public abstract Widget build(BuildContext context);

        public void setState(VoidCallback fn = null) => BuildOwner.SetState(this, fn);
    }

    public abstract partial class State<T> : State where T : StatefulWidget
    {
        public T widget => (T)current;
    }

    public abstract partial class TickerProviderStateMixin<T> : State<T>, TickerProvider where T : StatefulWidget
    {
    }

    public abstract partial class SingleTickerProviderStateMixin<T> : State<T>, TickerProvider where T : StatefulWidget
    {
    }

    // What the frame and the text screen work on. Elements are built from widgets, keep their
    // children, and are reused while a new widget of the same type and key comes to their place.
    internal abstract class Element : BuildContext
    {
        internal Widget widget;
        internal Element parent;
        internal int depth;
        internal bool dirty;
        internal bool active;

        protected Element(Widget widget)
        {
            this.widget = widget;
        }

        internal abstract IEnumerable<Element> ChildElements { get; }

        internal void Mount(Element parent)
        {
            this.parent = parent;
            depth = parent == null ? 0 : parent.depth + 1;
            active = true;
            FirstBuild();
            Rebuild();
        }

        protected virtual void FirstBuild() { }

        internal virtual void Update(Widget newWidget)
        {
            widget = newWidget;
            Rebuild();
        }

        internal abstract void Rebuild();

        // Flutter's order: deactivated from the top down, then disposed from the bottom up.
        internal void Remove()
        {
            // Both steps run in this call, where UIWidgets keeps a deactivated element until the
            // end of the frame so that a GlobalKey can move it elsewhere; here a removed State is
            // disposed at once.
            Deactivate();
            Unmount();
        }

        protected virtual void Deactivate()
        {
            active = false;
            foreach (var c in ChildElements.Where(c => c != null).ToList()) c.Deactivate();
        }

        protected virtual void Unmount()
        {
            foreach (var c in ChildElements.Where(c => c != null).ToList()) c.Unmount();
        }

        internal Element Inflate(Widget w)
        {
            var e = w.CreateElement();
            e.Mount(this);
            return e;
        }

        internal Element UpdateChild(Element child, Widget newWidget)
        {
            if (newWidget == null)
            {
                child?.Remove();
                return null;
            }
            if (child == null) return Inflate(newWidget);
            if (ReferenceEquals(child.widget, newWidget)) return child;
            if (Widget.CanUpdate(child.widget, newWidget))
            {
                child.Update(newWidget);
                return child;
            }
            child.Remove();
            return Inflate(newWidget);
        }

        // Keyed children keep their element wherever they move; others are matched by place.
        internal List<Element> UpdateChildren(List<Element> old, IList<Widget> widgets)
        {
            // An unkeyed child takes the old element at its own index wherever it sits, where
            // UIWidgets matches unkeyed children by place only in the matching runs at the start
            // and end of the list and rebuilds unkeyed ones in between.
            var matched = new Element[widgets.Count];
            var used = new HashSet<Element>();
            for (var i = 0; i < widgets.Count; i++)
            {
                var w = widgets[i];
                if (w == null) continue;
                Element m;
                // Siblings that share a key each take a different unused old element, in list
                // order, where UIWidgets reports duplicate keys among siblings as an error.
                if (w.key != null)
                    m = old.FirstOrDefault(e => e != null && !used.Contains(e) && Equals(e.widget.key, w.key) && Widget.CanUpdate(e.widget, w));
                else
                    m = i < old.Count && old[i] != null && old[i].widget.key == null && !used.Contains(old[i]) && Widget.CanUpdate(old[i].widget, w) ? old[i] : null;
                if (m == null) continue;
                matched[i] = m;
                used.Add(m);
            }
            foreach (var e in old)
                if (e != null && !used.Contains(e)) e.Remove();
            var result = new List<Element>(widgets.Count);
            for (var i = 0; i < widgets.Count; i++)
                result.Add(widgets[i] == null ? null : matched[i] != null ? UpdateChild(matched[i], widgets[i]) : Inflate(widgets[i]));
            return result;
        }

        internal IEnumerable<Element> Ancestors()
        {
            for (var e = this; e != null; e = e.parent) yield return e;
        }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var c in ChildElements)
            {
                if (c == null) continue;
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }
    }

    // A widget that is not built from code: it holds its children.
    internal class ChildrenElement : Element
    {
        List<Element> children = new List<Element>();

        internal ChildrenElement(Widget widget) : base(widget) { }

        internal override IEnumerable<Element> ChildElements => children;

        internal override void Rebuild()
        {
            dirty = false;
            children = UpdateChildren(children, widget.Children());
        }
    }

    internal abstract class ComponentElement : Element
    {
        Element child;

        protected ComponentElement(Widget widget) : base(widget) { }

        internal override IEnumerable<Element> ChildElements => child == null ? Enumerable.Empty<Element>() : new[] { child };

        protected abstract Widget Build();

        // A build (or a child's initState) that throws shows an error line in its place, as
        // UIWidgets shows its error widget.
        internal override void Rebuild()
        {
            dirty = false;
            try
            {
                child = UpdateChild(child, Build());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (child != null && child.active) child.Remove();
                child = Inflate(new ErrorWidget(e));
            }
        }
    }

    internal sealed class StatelessElement : ComponentElement
    {
        internal StatelessElement(StatelessWidget widget) : base(widget) { }

        protected override Widget Build() => ((StatelessWidget)widget).build(this);
    }

    internal sealed class StatefulElement : ComponentElement
    {
        internal State state;

        internal StatefulElement(StatefulWidget widget) : base(widget) { }

        protected override void FirstBuild()
        {
            state = ((StatefulWidget)widget).createState();
            state.element = this;
            state.current = (StatefulWidget)widget;
            state.initState();
            state.didChangeDependencies();
        }

        internal override void Update(Widget newWidget)
        {
            var old = state.current;
            widget = newWidget;
            state.current = (StatefulWidget)newWidget;
            state.didUpdateWidget(old);
            Rebuild();
        }

        protected override Widget Build() => state.build(this);

        protected override void Deactivate()
        {
            state.deactivate();
            base.Deactivate();
        }

        protected override void Unmount()
        {
            base.Unmount();
            try
            {
                state.dispose();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            state.element = null;
        }
    }

    internal sealed class ErrorWidget : Widget
    {
        readonly Exception error;

        internal ErrorWidget(Exception error)
        {
            this.error = error;
        }

        internal override void Print(Element element, Printer printer) =>
            printer.Line("[error: " + error.GetType().Name + ": " + error.Message + "]");
    }

    // The mounted root, the dirty elements and the frame that rebuilds them.
    internal static class BuildOwner
    {
        internal static readonly object Gate = new object();
        static readonly HashSet<Element> dirty = new HashSet<Element>();
        static bool hooked;
        static ChildrenElement root;

        sealed class RootWidget : Widget
        {
            readonly Widget child;

            internal RootWidget(Widget child)
            {
                this.child = child;
            }

            internal override IList<Widget> Children() => new[] { child };
        }

        internal static Element Root => root;

        // Builds the new root at once; the old one is removed, its States disposed.
        internal static void Mount(Widget widget)
        {
            lock (Gate)
            {
                if (!hooked)
                {
                    hooked = true;
                    EngineLoop.Frame += Frame;
                }
                root?.Remove();
                root = null;
                if (widget == null) return;
                root = new ChildrenElement(new RootWidget(widget));
                root.Mount(null);
            }
        }

        internal static void SetState(State state, VoidCallback fn)
        {
            lock (Gate)
            {
                var e = state.element;
                if (e == null)
                {
                    // A State that is not in the tree only logs this and returns without running
                    // fn, where UIWidgets, in a debug build, throws an error for setState after
                    // dispose.
                    Debug.LogError("setState() called on " + state.GetType().Name + ", which is not in the tree.");
                    return;
                }
                fn?.Invoke();
                e.dirty = true;
                dirty.Add(e);
            }
        }

        static void Frame()
        {
            lock (Gate)
            {
                var now = dirty.OrderBy(e => e.depth).ToList();
                dirty.Clear();
                foreach (var e in now)
                    if (e.active && e.dirty) e.Rebuild();
            }
        }
    }
}
