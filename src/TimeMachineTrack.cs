/*
 * Builds the mixer for a jump track. It collects the start time of every marker clip under its
 * label, passes the editor-mode flag to the mixer, and renames each clip to show its action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[System.Serializable]
[TrackColor(1f, 0.549f, 0f)]   // 更改trakc颜色
[TrackClipType(typeof(TimeMachineClip))]   // 指定这个track 关联的Clip类型
public class TimeMachineTrack : TrackAsset
{
    public bool excuteInEditorMode = true;    // 配置 :  允许行为在编辑器模式下跳转(这对于调试非常方便)

    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        //动态创建playable, 并返得到脚本指针
        var playable = ScriptPlayable<TimeMachineMixerBehaviour>.Create(graph, inputCount);
        TimeMachineMixerBehaviour mixer = playable.GetBehaviour();
        // The mixer looks up marker start times here when a JumpToMarker clip fires.
        mixer.markerClips = new Dictionary<string, double>();
        mixer.excuteInEditorMode = excuteInEditorMode;

        //GetClips() 获取当前TimeMachineTrack track轨道 所有片段
        foreach (var c in GetClips())
        {
            TimeMachineClip cls = (TimeMachineClip)c.asset;
            // Clips with any other action keep their current display name.
            string name = c.displayName;

            switch (cls.action)
            {
                case TimeMachineBehaviour.TimeMachineAction.Marker:
                    name = "● " + cls.markerLabel;
                    // With duplicate labels, the first clip in GetClips order keeps the entry.
                    if (!mixer.markerClips.ContainsKey(cls.markerLabel))
                    {
                        mixer.markerClips.Add(cls.markerLabel, c.start);
                    }
                    break;
                case TimeMachineBehaviour.TimeMachineAction.JumpToMarker:
                    name = "↩\uFE0E  " + cls.markerToJumpTo;
                    break;
                case TimeMachineBehaviour.TimeMachineAction.JumpToTime:
                    // The jump time is shown as a number, for example 12.5 gives "↩ 12.5".
                    name = "↩ " + cls.timeToJumpTo;
                    break;
            }
            c.displayName = name;
        }
        return playable;
    }
}
