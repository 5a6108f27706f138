// Stand-in for Unity.UIWidgets.foundation: keys, value callbacks, change notifiers and the error its
// checks throw.
using System.Collections.Generic;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.foundation
{
    public delegate void ValueChanged<T>(T value);

    // What a framework check throws when a widget is given values it does not accept.
    public partial class AssertionError : System.Exception
    {
        public AssertionError(string message) : base(message) { }
    }

    public abstract partial class Key
    {
    }

    public partial class ValueKey<T> : Key
    {
        public readonly T value;

        public ValueKey(T value)
        {
            this.value = value;
        }

        public override bool Equals(object obj) => obj is ValueKey<T> other && EqualityComparer<T>.Default.Equals(value, other.value);
        public override int GetHashCode() => EqualityComparer<T>.Default.GetHashCode(value);
        public override string ToString() => "[" + value + "]";
    }

    // Listeners may be added from any thread; each notification calls the ones present when it starts.
    public partial class ChangeNotifier
    {
        readonly List<VoidCallback> listeners = new List<VoidCallback>();

        public void addListener(VoidCallback listener)
        {
            lock (listeners) listeners.Add(listener);
        }

        public void removeListener(VoidCallback listener)
        {
            lock (listeners) listeners.Remove(listener);
        }

        protected void notifyListeners()
        {
            VoidCallback[] now;
            lock (listeners) now = listeners.ToArray();
            foreach (var l in now) l();
        }

        public virtual void dispose()
        {
            lock (listeners) listeners.Clear();
        }
    }
}
