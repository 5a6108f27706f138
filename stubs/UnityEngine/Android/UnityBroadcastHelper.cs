// Stand-in for the app's Android helper com.unity.android.helper.internet.UnityBroadcastHelper
// (the device's broadcasts and screen notch): no notch; registered listeners get a broadcast
// that a test or a player command sends, with its extras queued as key/value arrays.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.unity.android.helper.internet
{
    public class UnityBroadcastHelper
    {
        static readonly List<UnityBroadcastHelper> registered = new List<UnityBroadcastHelper>();
        readonly Queue<KeyValuePair<string[], string[]>> pending = new Queue<KeyValuePair<string[], string[]>>();
        string[] actions = new string[0];
        AndroidJavaProxy listener;

        public bool hasNotch() => false;

        public string startRegister(string[] actions)
        {
            this.actions = actions;
            lock (registered) registered.Add(this);
            return "";
        }

        public void setListener(AndroidJavaProxy listener) => this.listener = listener;

        public void stop()
        {
            lock (registered) registered.Remove(this);
        }

        public bool hasKeyValue()
        {
            lock (pending) return pending.Count > 0;
        }

        public string[] getKeys()
        {
            lock (pending) return pending.Peek().Key;
        }

        public string[] getValues()
        {
            lock (pending) return pending.Peek().Value;
        }

        public void pop()
        {
            lock (pending) pending.Dequeue();
        }

        // What the device does when the system sends a broadcast.
        public static void SendBroadcast(string action, IDictionary<string, string> extras)
        {
            List<UnityBroadcastHelper> targets;
            lock (registered) targets = registered.Where(h => h.actions.Contains(action)).ToList();
            foreach (var h in targets)
            {
                lock (h.pending) h.pending.Enqueue(new KeyValuePair<string[], string[]>(extras.Keys.ToArray(), extras.Values.ToArray()));
                h.listener?.Invoke("onReceiver", new object[] { action });
            }
        }
    }
}
