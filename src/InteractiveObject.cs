/*
 * Drives a PlayableDirector on each interaction. In single-timeline mode it replays the director's
 * own asset. In multi-timeline mode it starts at defaultTimelineIndex_ and steps through
 * timeLineAssets_ in a cycle. Start must run before DoInteractiveLogic, since it caches the
 * director and sets the first asset, and interactiveCount_ is the shared state that advances the
 * cycle.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[RequireComponent(typeof(PlayableDirector), typeof(BoxCollider2D))]
// 使用work场景编辑该object, 直接显示timeline编辑区域
[ExecuteInEditMode]
public class InteractiveObject : MonoBehaviour
{
    public enum InteractiveType
    {
        SingleTimeLine,
        MulitTimeLine
    }
    // 交互类型, 为单轨道还是为多轨道
    public InteractiveType interactiveType_;
    public TimelineAsset[] timeLineAssets_;
    // 当一个timeline播放到末尾时
    // 交互是否对当前timeline从头重播, 或者播放下一个timeline
    public bool replayWhenInteractive_;
    PlayableDirector playableDirector_;

    public int defaultTimelineIndex_;
    int interactiveCount_;

    void Start()
    {
        var isPlaying = Application.isPlaying;

        interactiveCount_ = 0;
        playableDirector_ = GetComponent<PlayableDirector>();
        // In single mode the asset already on the director is kept; an out-of-range default index
        // matches no slot, so nothing is assigned here.
        if (interactiveType_ == InteractiveType.MulitTimeLine)
        {
            for (int i = 0; i < timeLineAssets_.Length; ++i)
            {
                if (timeLineAssets_[i] == null && isPlaying)
                {
                    Debug.LogErrorFormat("互动对象:{0} 时间轴资产(TimeLineAsset)为空,序号:{1}", gameObject.name,i);
                }
                if (defaultTimelineIndex_ == i)
                {
                    playableDirector_.playableAsset = timeLineAssets_[i];
                }
            }
        }
    }
    public PlayableDirector GetPlayableDirector()
    {
        return playableDirector_;
    }
    public PlayableAsset GetUsingTimeLineAsset()
    {
        return playableDirector_.playableAsset;
    }
    public void SetUsingTimeLineAsset(TimelineAsset asset)
    {
        playableDirector_.playableAsset = asset;
    }

    public void DoInteractiveLogic()
    {
        // playableDirector_ 理应不会为空
        if (playableDirector_ != null)
        {
            // 动作结束时, 切换时间轴资产
            if (interactiveType_ == InteractiveType.MulitTimeLine)
            {
                // While a timeline is still playing short of its end, the interaction is ignored,
                // so the cycle only advances between runs.
                if (playableDirector_.time < playableDirector_.duration && playableDirector_.state == PlayState.Playing)
                {
                    return;
                }
                // Example with three assets and default 1: interactions pick 1, then 2, then 3 % 3
                // = 0, then 1 again.
                int idx = interactiveCount_ + defaultTimelineIndex_;
                // 根据索引切换
                playableDirector_.playableAsset = timeLineAssets_[idx % timeLineAssets_.Length];
            }
            playableDirector_.Play();
            if (replayWhenInteractive_) playableDirector_.time = 0;
            if (interactiveType_ == InteractiveType.MulitTimeLine)
            {
                ++interactiveCount_;
            }
        }
    }
}
