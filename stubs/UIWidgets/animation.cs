// Stand-in for Unity.UIWidgets.animation: animations and curves. An AnimationController runs on
// the frame clock: once started, each frame (EngineLoop.Frame) moves its value by the time passed
// over its duration and tells its listeners; at the end its status is completed. Curves are held
// and not applied.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.scheduler;
using UnityEngine;
using Unity.UIWidgets.ui;

namespace Unity.UIWidgets.animation
{
    public enum AnimationStatus { dismissed, forward, reverse, completed }

    public abstract partial class Animation<T> : ChangeNotifier
    {
        public abstract T value { get; }
        public abstract AnimationStatus status { get; }
    }

    public partial class AnimationController : Animation<float>
    {
        static readonly object gate = new object();
        static readonly HashSet<AnimationController> running = new HashSet<AnimationController>();
        static bool hooked;

        readonly TimeSpan duration;
        float current;
        AnimationStatus state = AnimationStatus.dismissed;

        /// <summary>
        /// The vsync argument is ignored: every controller ticks from one shared EngineLoop.Frame
        /// hook, while UIWidgets makes a ticker from the provider. A start value above 1 or below 0
        /// is also kept as given, while UIWidgets clamps it to the bounds.
        /// </summary>
        public AnimationController(float? value = null, TimeSpan? duration = null, TickerProvider vsync = null)
        {
            current = value ?? 0f;
            this.duration = duration ?? TimeSpan.Zero;
        }

        public override float value
        {
            get
            {
                lock (gate) return current;
            }
        }

        public override AnimationStatus status
        {
            get
            {
                lock (gate) return state;
            }
        }

        public bool isAnimating
        {
            get
            {
                lock (gate) return running.Contains(this);
            }
        }

        // Runs from the present value up to 1 on the frame clock.
        public void forward()
        {
            lock (gate)
            {
                state = AnimationStatus.forward;
                running.Add(this);
                if (hooked) return;
                hooked = true;
                EngineLoop.Frame += Tick;
            }
        }

        // Back to 0, stopped.
        public void reset()
        {
            lock (gate)
            {
                running.Remove(this);
                current = 0f;
                state = AnimationStatus.dismissed;
            }
            notifyListeners();
        }

        public override void dispose()
        {
            lock (gate) running.Remove(this);
            base.dispose();
        }

        static void Tick()
        {
            List<AnimationController> now;
            lock (gate) now = running.ToList();
            foreach (var c in now)
            {
                lock (gate)
                {
                    if (!running.Contains(c)) continue;
                    var step = c.duration <= TimeSpan.Zero ? 1f : (float)(Time.deltaTime / c.duration.TotalSeconds);
                    c.current = Math.Min(1f, c.current + step);
                    if (c.current >= 1f)
                    {
                        c.state = AnimationStatus.completed;
                        running.Remove(c);
                    }
                }
                c.notifyListeners();
            }
        }
    }

    // A tween between two offsets, following its parent animation's value.
    public partial class OffsetTween
    {
        readonly Offset begin, end;

        public OffsetTween(Offset begin, Offset end)
        {
            this.begin = begin;
            this.end = end;
        }

        public Animation<Offset> animate(Animation<float> parent) => new Tweened(this, parent);

        sealed class Tweened : Animation<Offset>
        {
            readonly OffsetTween tween;
            readonly Animation<float> parent;

            internal Tweened(OffsetTween tween, Animation<float> parent)
            {
                this.tween = tween;
                this.parent = parent;
            }

            public override Offset value =>
                new Offset(tween.begin.dx + (tween.end.dx - tween.begin.dx) * parent.value,
                    tween.begin.dy + (tween.end.dy - tween.begin.dy) * parent.value);

            public override AnimationStatus status => parent.status;
        }
    }

    public partial class Curve
    {
    }

    public static partial class Curves
    {
        public static readonly Curve ease = new Curve();
    }
}
