using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// A marker or jump clip of a TimeMachineTrack. The track reads its fields to label the clips and
/// to find the markers; the clip's playable carries a copy of them to the mixer.
/// </summary>
[System.Serializable]
public class TimeMachineClip : PlayableAsset, ITimelineClipAsset
{
    public TimeMachineBehaviour.TimeMachineAction action;
    // 与编辑器保存的资产一样, 未填写的标签为空字符串
    public string markerLabel = "";
    public string markerToJumpTo = "";
    public float timeToJumpTo;

    [HideInInspector]
    public TimeMachineBehaviour template = new TimeMachineBehaviour();

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<TimeMachineBehaviour>.Create(graph, template);
        TimeMachineBehaviour clone = playable.GetBehaviour();
        clone.action = action;
        clone.markerLabel = markerLabel;
        clone.markerToJumpTo = markerToJumpTo;
        clone.timeToJumpTo = timeToJumpTo;
        return playable;
    }
}
