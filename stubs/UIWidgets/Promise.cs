// Stand-in for the RSG promises bundled with Unity.UIWidgets: a promise resolved once with a value.
// A synchronous promise runs its handlers at once; any other posts them to the main thread's next
// frame, as UIWidgets schedules them on its window.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public partial interface IPromise<PromisedT>
    {
        IPromise<PromisedT> Then(Action<PromisedT> onResolved);
    }

    public partial class Promise<PromisedT> : IPromise<PromisedT>
    {
        readonly bool isSync;
        readonly List<Action<PromisedT>> handlers = new List<Action<PromisedT>>();
        PromisedT value;

        public Promise(bool isSync = false)
        {
            this.isSync = isSync;
        }

        public PromiseState CurState { get; private set; }

        // Ends the chain; nothing is left to hand on.
        public void Done()
        {
        }

        public void Resolve(PromisedT value)
        {
            List<Action<PromisedT>> run;
            lock (handlers)
            {
                if (CurState != PromiseState.Pending) throw new InvalidOperationException("The promise is already settled.");
                this.value = value;
                CurState = PromiseState.Resolved;
                run = new List<Action<PromisedT>>(handlers);
                handlers.Clear();
            }
            foreach (var h in run) Call(h);
        }

        public IPromise<PromisedT> Then(Action<PromisedT> onResolved)
        {
            lock (handlers)
            {
                if (CurState == PromiseState.Pending)
                {
                    handlers.Add(onResolved);
                    return this;
                }
            }
            Call(onResolved);
            return this;
        }

        void Call(Action<PromisedT> handler)
        {
            if (isSync) handler(value);
            else EngineLoop.Post(() => handler(value));
        }
    }
}
