using UnityEngine.Playables;

/// <summary>
/// Runtime data of one TimeMachineClip: what the clip does when the mixer reaches it.
/// </summary>
[System.Serializable]
public class TimeMachineBehaviour : PlayableBehaviour
{
    public enum TimeMachineAction
    {
        Marker,
        JumpToTime,
        JumpToMarker
    }

    public TimeMachineAction action;
    // Marker 片段的标签
    public string markerLabel;
    // JumpToMarker 跳转的目标标签
    public string markerToJumpTo;
    // JumpToTime 跳转的目标时间(秒)
    public float timeToJumpTo;

    // 片段已执行; 播放离开片段后由混合器重置
    [System.NonSerialized]
    public bool clipExecuted;

    /// <summary>
    /// No condition is set on the clips, so a jump clip always jumps.
    /// </summary>
    public bool ConditionMet()
    {
        return true;
    }
}
