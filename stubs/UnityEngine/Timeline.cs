// Stand-in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline). A
// PlayableDirector keeps its asset, time and state and, while playing, moves its time with the
// frames (holding, looping or stopping at the end as its wrap mode says). Its graph is built from
// a TimelineAsset as Timeline builds it: one mixer per track (the track's CreateTrackMixer), one
// input per clip (the clip asset's CreatePlayable). Evaluating gives each input the weight 1
// while the director's time lies inside its clip, else 0, and calls ProcessFrame on the
// behaviours with the track's binding. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public enum DirectorWrapMode { Hold, Loop, None }

    public partial struct FrameData { }

    public interface IExposedPropertyTable { }

    public abstract partial class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        /// <summary>
        /// Zero by default in this stub, while Unity's default duration is infinite.
        /// </summary>
        public virtual double duration => 0;
    }

    public partial class PlayableBehaviour
    {
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour Copy() => (PlayableBehaviour)MemberwiseClone();
    }

    internal class PlayableNode
    {
        public Graph graph;
        public PlayableBehaviour behaviour;
        public PlayableNode[] inputs;
        public float[] weights;
    }

    internal class Graph
    {
        public PlayableDirector resolver;
        public readonly List<(PlayableNode mixer, Timeline.TrackAsset track)> outputs = new List<(PlayableNode, Timeline.TrackAsset)>();
    }

    public partial struct PlayableGraph
    {
        internal Graph graph;
        public IExposedPropertyTable GetResolver() => graph?.resolver;
    }

    public partial struct Playable
    {
        internal PlayableNode node;

        internal static Playable Create(PlayableGraph graph, PlayableBehaviour behaviour, int inputCount)
        {
            var p = new Playable { node = new PlayableNode { graph = graph.graph, behaviour = behaviour, inputs = new PlayableNode[inputCount], weights = new float[inputCount] } };
            behaviour?.OnPlayableCreate(p);
            return p;
        }

        internal static Playable Create(PlayableGraph graph, int inputCount = 0) => Create(graph, null, inputCount);

        public PlayableGraph GetGraph() => new PlayableGraph { graph = node.graph };
        public int GetInputCount() => node.inputs.Length;
        public Playable GetInput(int inputIndex) => new Playable { node = node.inputs[inputIndex] };
        public float GetInputWeight(int inputIndex) => node.weights[inputIndex];
    }

    public partial struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, new T(), inputCount);

        // The behaviour is a copy of the template.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0) =>
            (ScriptPlayable<T>)Playable.Create(graph, template == null ? new T() : template.Copy(), inputCount);

        public T GetBehaviour() => (T)node.behaviour;

        public static implicit operator Playable(ScriptPlayable<T> p) => new Playable { node = p.node };
        public static explicit operator ScriptPlayable<T>(Playable p) => new ScriptPlayable<T> { node = p.node };
    }

    public partial class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        static readonly List<PlayableDirector> directors = new List<PlayableDirector>();

        static PlayableDirector()
        {
            EngineLoop.Frame += () =>
            {
                List<PlayableDirector> playing;
                lock (directors)
                {
                    directors.RemoveAll(d => d.destroyed);
                    playing = directors.Where(d => d.state == PlayState.Playing && d.isActiveAndEnabled).ToList();
                }
                foreach (var d in playing)
                {
                    try { d.Advance(Time.deltaTime); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            };
        }

        PlayableAsset asset;
        [NonSerialized] Graph graph;
        [NonSerialized] readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

        public PlayableDirector()
        {
            lock (directors) directors.Add(this);
        }

        // A new asset stops the director and starts again from the beginning.
        public PlayableAsset playableAsset
        {
            get => asset;
            set
            {
                if (asset == value) return;
                asset = value;
                graph = null;
                state = PlayState.Paused;
                time = 0;
            }
        }

        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        public double time { get; set; }
        public double duration => asset != null ? asset.duration : 0;
        public PlayState state { get; private set; }

        public void Play()
        {
            if (asset == null) return;
            Build();
            state = PlayState.Playing;
        }

        public void Pause() => state = PlayState.Paused;

        public void Resume()
        {
            if (asset != null) state = PlayState.Playing;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            bindings[key] = value;
        }

        public Object GetGenericBinding(Object key) => bindings.TryGetValue(key, out var value) ? value : null;

        void Advance(double dt)
        {
            time += dt;
            if (time >= duration)
            {
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Loop:
                        time = duration > 0 ? time % duration : 0;
                        break;
                    case DirectorWrapMode.Hold:
                        time = duration;
                        break;
                    default:
                        time = 0;
                        state = PlayState.Paused;
                        return;
                }
            }
            Evaluate();
        }

        public void Evaluate()
        {
            if (asset == null) return;
            Build();
            foreach (var (mixer, track) in graph.outputs)
            {
                bindings.TryGetValue(track, out var bound);
                var clips = track.GetClips().ToList();
                for (var i = 0; i < mixer.inputs.Length; i++)
                {
                    var active = time >= clips[i].start && time < clips[i].end;
                    mixer.weights[i] = active ? 1f : 0f;
                    if (active) mixer.inputs[i]?.behaviour?.ProcessFrame(new Playable { node = mixer.inputs[i] }, new FrameData(), bound);
                }
                mixer.behaviour?.ProcessFrame(new Playable { node = mixer }, new FrameData(), bound);
            }
        }

        void Build()
        {
            if (graph != null) return;
            graph = new Graph { resolver = this };
            var pg = new PlayableGraph { graph = graph };
            foreach (var track in (asset as Timeline.TimelineAsset)?.GetOutputTracks() ?? Enumerable.Empty<Timeline.TrackAsset>())
            {
                var clips = track.GetClips().ToList();
                var mixer = track.CreateTrackMixer(pg, gameObject, clips.Count).node;
                for (var i = 0; i < clips.Count; i++)
                    mixer.inputs[i] = (clips[i].asset as PlayableAsset)?.CreatePlayable(pg, gameObject).node;
                graph.outputs.Add((mixer, track));
            }
            foreach (var (mixer, _) in graph.outputs)
                foreach (var node in mixer.inputs.Append(mixer).Where(n => n?.behaviour != null))
                    node.behaviour.OnGraphStart(new Playable { node = node });
        }
    }
}

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps { None = 0 }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type) { }
    }

    public partial class TimelineClip
    {
        public double start { get; set; }
        public double duration { get; set; } = 1;
        internal double end => start + duration;
        public Object asset { get; set; }
        public string displayName { get; set; }
    }

    public partial class TimelineAsset : PlayableAsset
    {
        readonly List<TrackAsset> tracks = new List<TrackAsset>();

        public int rootTrackCount => tracks.Count;
        public TrackAsset GetRootTrack(int index) => tracks[index];
        public IEnumerable<TrackAsset> GetOutputTracks() => tracks.ToList();
        public bool DeleteTrack(TrackAsset track) => tracks.Remove(track);

        /// <summary>
        /// The parent is ignored, so every track is a root track. Unity places a track that is
        /// given a parent under that parent.
        /// </summary>
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new()
        {
            var track = CreateInstance<T>();
            track.name = name;
            tracks.Add(track);
            return track;
        }

        // The end of the last clip.
        public override double duration => tracks.SelectMany(t => t.GetClips()).Select(c => c.end).DefaultIfEmpty(0).Max();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph);
    }

    public abstract partial class TrackAsset : PlayableAsset
    {
        internal readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        // A new clip starts where the track's last one ends.
        public TimelineClip CreateClip<T>() where T : ScriptableObject, new() => AddClip(CreateInstance<T>(), typeof(T).Name);

        internal TimelineClip AddClip(Object asset, string displayName)
        {
            var clip = new TimelineClip { asset = asset, displayName = displayName, start = clips.Select(c => c.end).DefaultIfEmpty(0).Max() };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph);
    }

    public partial class AudioTrack : TrackAsset
    {
        public TimelineClip CreateClip(AudioClip clip)
        {
            var c = AddClip(clip, clip.name);
            c.duration = clip.length;
            return c;
        }
    }
}
