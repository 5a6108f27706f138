// Stand-in for the Unity player loop. One frame = queued main-thread work, Start then Update of
// live MonoBehaviours, their coroutines, then whatever hooks on the frame (the UIWidgets frame).
// The player (stubs/Player) runs it about 30 times a second; tests step it themselves.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static readonly List<Action> queued = new List<Action>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last;

        // The thread that steps frames is the main thread.
        public static int MainThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;
        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == MainThreadId;

        public static event Action Frame;

        public static void Post(Action action)
        {
            lock (queued) queued.Add(action);
        }

        internal static void Register(MonoBehaviour mb)
        {
            lock (behaviours) behaviours.Add(mb);
        }

        public static void Step()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            var now = clock.Elapsed.TotalSeconds;
            // Each frame's delta is capped at 0.1 s, where Unity's default Time.maximumDeltaTime
            // is a third of a second.
            Time.deltaTime = (float)Math.Min(now - last, 0.1);
            last = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            List<Action> work;
            lock (queued) { work = queued.ToList(); queued.Clear(); }
            foreach (var a in work) Safely(a);

            List<MonoBehaviour> live;
            lock (behaviours)
            {
                behaviours.RemoveAll(b => b.destroyed);
                live = behaviours.ToList();
            }
            foreach (var mb in live.Where(b => !b.destroyed && b.isActiveAndEnabled))
            {
                if (!mb.started)
                {
                    mb.started = true;
                    mb.SendMessageIfPresent("Start");
                }
                if (!mb.destroyed && mb.isActiveAndEnabled) mb.SendMessageIfPresent("Update");
            }
            foreach (var mb in live.Where(b => !b.destroyed && b.isActiveAndEnabled))
            {
                foreach (var c in mb.coroutines.ToList()) c.Step();
                mb.coroutines.RemoveAll(c => c.done);
            }
            Safely(() => Frame?.Invoke());
        }

        static void Safely(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Steps frames, letting real time pass, until the condition holds or the time is up.
        public static bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            var deadline = clock.Elapsed.TotalSeconds + seconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > deadline) return false;
                Step();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Run(double seconds) => RunUntil(() => false, seconds);
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Stored but never read, unlike Unity, which scales deltaTime by it; here
        /// realtimeSinceStartup and unscaledDeltaTime simply equal time and deltaTime.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => time;
        public static float unscaledDeltaTime => deltaTime;
    }
}
