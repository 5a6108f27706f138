// Stand-in for Unity.UIWidgets' navigation: the Navigator's stack of routes, each built once into
// a page; push returns a promise resolved with the result given to pop; the system back press asks
// the top route's WillPopScopes first. The screen shows the routes from the topmost opaque one up,
// so a dialog is printed after the page it covers (which is shown without numbers). Also WindowProvider, whose scope does nothing.
using System.Collections.Generic;
using System.Linq;
using RSG;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.widgets
{
    public abstract partial class Route
    {
        internal readonly Promise<object> popped = new Promise<object>();

        // An opaque route hides the routes below it on the screen.
        internal virtual bool opaque => true;

        internal abstract Widget BuildPage(BuildContext context);
    }

    // The first route of an app: its home page.
    internal sealed class HomeRoute : Route
    {
        readonly Widget home;

        internal HomeRoute(Widget home)
        {
            this.home = home;
        }

        internal override Widget BuildPage(BuildContext context) => home;
    }

    public partial class Navigator : StatefulWidget
    {
        internal readonly Route initialRoute;

        internal Navigator(Route initialRoute)
        {
            this.initialRoute = initialRoute;
        }

        public override State createState() => new NavigatorState();

        public static NavigatorState of(BuildContext context, bool rootNavigator = false)
        {
            NavigatorState found = null;
            foreach (var e in ((Element)context).Ancestors())
            {
                if (!(e is StatefulElement s) || !(s.state is NavigatorState n)) continue;
                found = n;
                if (!rootNavigator) break;
            }
            return found ?? throw new System.InvalidOperationException("Navigator operation requested with a context that does not include a Navigator.");
        }
    }

    public partial class NavigatorState : State<Navigator>
    {
        readonly List<Route> history = new List<Route>();

        public override void initState()
        {
            base.initState();
            history.Add(widget.initialRoute);
        }

        public IPromise<object> push(Route route)
        {
            setState(() => history.Add(route));
            return route.popped;
        }

        // Pops the top route, resolving its promise with the result; the first route stays.
        public bool pop(object result = null)
        {
            Route top = null;
            setState(() =>
            {
                if (history.Count < 2) return;
                top = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
            });
            top?.popped.Resolve(result);
            return top != null;
        }

        public override Widget build(BuildContext context) =>
            new RouteStack(history.Select(r => (Widget)new RouteHost(r)).ToList());

        // The system back press: every WillPopScope of the top route must agree; the first route
        // is not popped (the system would take the back press).
        internal void Back()
        {
            var top = history[history.Count - 1];
            var host = element.Descendants().FirstOrDefault(e => e.widget is RouteHost h && h.route == top);
            var scopes = host == null ? new List<WillPopScope>()
                : host.Descendants().Select(e => e.widget).OfType<WillPopScope>().Where(w => w.onWillPop != null).ToList();
            Ask(scopes, 0, top);
        }

        void Ask(List<WillPopScope> scopes, int i, Route top)
        {
            if (i == scopes.Count)
            {
                if (history.Count > 1 && history[history.Count - 1] == top) pop();
                return;
            }
            scopes[i].onWillPop().Then(ok =>
            {
                if (ok) Ask(scopes, i + 1, top);
            });
        }
    }

    internal sealed class RouteKey : Key
    {
        readonly Route route;

        internal RouteKey(Route route)
        {
            this.route = route;
        }

        public override bool Equals(object obj) => obj is RouteKey k && k.route == route;
        public override int GetHashCode() => route.GetHashCode();
    }

    // A route's place on the stack; its page is built once, when the route first shows.
    internal sealed class RouteHost : StatefulWidget
    {
        internal readonly Route route;

        internal RouteHost(Route route) : base(new RouteKey(route))
        {
            this.route = route;
        }

        public override State createState() => new RouteHostState();
    }

    internal sealed class RouteHostState : State<RouteHost>
    {
        Widget page;

        public override Widget build(BuildContext context) => page ?? (page = widget.route.BuildPage(context));
    }

    internal sealed class RouteStack : Widget
    {
        readonly List<Widget> hosts;

        internal RouteStack(List<Widget> hosts)
        {
            this.hosts = hosts;
        }

        internal override IList<Widget> Children() => hosts;

        internal override void Print(Element element, Printer printer)
        {
            var shown = element.ChildElements.ToList();
            var from = System.Math.Max(shown.FindLastIndex(e => ((RouteHost)e.widget).route.opaque), 0);
            for (var i = from; i < shown.Count; i++)
            {
                printer.covered = i < shown.Count - 1;
                printer.Visit(shown[i]);
            }
            printer.covered = false;
        }
    }

    public delegate IPromise<bool> WillPopCallback();

    public partial class WillPopScope : SingleChildRenderObjectWidget
    {
        public readonly WillPopCallback onWillPop;

        public WillPopScope(Key key = null, Widget child = null, WillPopCallback onWillPop = null) : base(key, child)
        {
            this.onWillPop = onWillPop;
        }
    }

    public partial class WindowProvider
    {
        public static Window of(BuildContext context) => Window.current;
    }
}
