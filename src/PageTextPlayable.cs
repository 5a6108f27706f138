/*
 * Defines a Timeline track bound to a Page whose clips each carry a text index, and asks
 * BookManager to show that text once each time playback enters a clip. Each clip copies its index
 * into a per-clip behaviour built from its template. The track's mixer reads every input each
 * frame, and the flag on each behaviour gates the request, so it fires on entry and is rearmed
 * when the clip's weight drops to zero.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using Evnero.Book;
using UnityEngine.ResourceManagement.AsyncOperations;


[System.Serializable]
public class PageTextControlBehaviour : PlayableBehaviour
{
    public int showTextIndex_;

    // 动作结束时再次产生输入,不会触发clip的ProcessFrame
    [System.NonSerialized, HideInInspector]
    public bool canPostShowRequest_ = true;
}


// 一段轨道包含的时段
[System.Serializable]
public class PageTextControlClip : PlayableAsset, ITimelineClipAsset
{

    /// <summary>
    /// Copied into the behaviour in CreatePlayable; the track also shows it in the clip's name.
    /// </summary>
    public int showTextIndex_;

    [HideInInspector]
    public PageTextControlBehaviour template = new PageTextControlBehaviour();

    /// <summary>
    /// No clip capabilities are declared, so these clips offer no blending, looping or
    /// extrapolation options.
    /// </summary>
    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<PageTextControlBehaviour>.Create(graph, template);
        PageTextControlBehaviour clone = playable.GetBehaviour();
        clone.showTextIndex_ = showTextIndex_;
        return playable;
    }
}

public class PageTextControlMixerBehaviour : PlayableBehaviour
{
    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnGraphStart(Playable playable)
    {
        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            // The cast holds because the track only accepts PageTextControlClip, whose playables
            // are ScriptPlayable<PageTextControlBehaviour>.
            ScriptPlayable<PageTextControlBehaviour> inputPlayable = (ScriptPlayable<PageTextControlBehaviour>)playable.GetInput(i);
            PageTextControlBehaviour input = inputPlayable.GetBehaviour();

            // Logs only the inputs that already carry weight when the graph starts.
            if (inputWeight > 0.0f)
            {
                Debug.Log("current text id ***** = " + input.showTextIndex_);
            }
        }
    }
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // 单个clip 进入状态 为OnBehaviourPlay() 停止为 OnBehaviourPause()
        int inputCount = playable.GetInputCount();
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<PageTextControlBehaviour> inputPlayable = (ScriptPlayable<PageTextControlBehaviour>)playable.GetInput(i);
            PageTextControlBehaviour inputBehaviour = inputPlayable.GetBehaviour();

            // Use the above variables to process each frame of this playable.
            if (inputWeight > 0.0f)
            {
                // 保证 只调用一次
                if (inputBehaviour.canPostShowRequest_)
                {
                    // 关闭调用条件
                    inputBehaviour.canPostShowRequest_ = false;

                    // Outside play mode the flag is still consumed and only the BookManager call
                    // is skipped; playerData is the Page bound to the track, or null if the
                    // binding is not a Page.
                    if (Application.isPlaying)
                    {
                        BookManager.GetInstance().ChangeShowTextIndex(inputBehaviour.showTextIndex_, playerData as Page);
                    }
                }
                
            }
            else
            {
                // A weight of zero means playback is outside this clip, so the next entry may post
                // again.
                inputBehaviour.canPostShowRequest_ = true;
            }
        }
    }

}

[TrackColor(0.5f, 0.549f, 0.2f)]
[TrackClipType(typeof(PageTextControlClip))]
[TrackBindingType(typeof(Page))]
[System.Serializable]
public class PageTextControlTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        var playable = ScriptPlayable<PageTextControlMixerBehaviour>.Create(graph, inputCount);

        foreach (var c in GetClips())
        {
            var pageTextControlClip = (PageTextControlClip)c.asset;

            // Change the displayed name of this clip.
            // The label shows the index, for example "ShowText 2". It is rebuilt every time the
            // mixer is created.
            c.displayName = "ShowText " + pageTextControlClip.showTextIndex_.ToString();
        }

        return playable;
    }
}
