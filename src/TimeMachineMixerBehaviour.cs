using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Moves the director's time once each time playback enters a jump clip whose condition holds.
/// </summary>
public class TimeMachineMixerBehaviour : PlayableBehaviour
{
    public Dictionary<string, double> markerClips;
    PlayableDirector director;
    public bool excuteInEditorMode;

    public override void OnPlayableCreate(Playable playable)
    {
        // For a director-driven graph the resolver is its PlayableDirector. Otherwise this is
        // null.
        director = playable.GetGraph().GetResolver() as PlayableDirector;
    }

    // Called each time during the graph update for time increment or change.
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        // 未允许编辑器模式时, 在编辑器中过滤掉对剪辑的调用; 运行模式下总是执行
        // ('OnBehaviourPlay' only runs while playing, but 'ProcessFrame' runs while playing or editing.)
        if (!excuteInEditorMode && !Application.isPlaying)
            return;

        var inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            var inputWeight = playable.GetInputWeight(i);
            // The cast holds because the track only accepts TimeMachineClip.
            var inputPlayable = (ScriptPlayable<TimeMachineBehaviour>)playable.GetInput(i);
            var input = inputPlayable.GetBehaviour();

            /*如果我们不重置剪辑playalbles的'clipExecuted'成员，我们可以触发一个
            跳转的循环(ie: MyMarker-> JumpToMarker  MyMarker - > JumpToMarker  MyMarker - > JumpToMarker)
            Reset the clipExecuted member every frame for all clip playables, otherwise we can
            trigger a jump which loops back and forth (ie: MyMarker -> JumpToMarker  MyMarker -> JumpToMarker  MyMarker -> JumpToMarker)*/
            if (inputWeight > 0f && !input.clipExecuted  )
            {
                switch (input.action)
                {
                    case TimeMachineBehaviour.TimeMachineAction.JumpToMarker:
                    case TimeMachineBehaviour.TimeMachineAction.JumpToTime:
                        // Marker clips fall through untouched. Only jump clips act, and only when
                        // ConditionMet returns true.
                        if (input.ConditionMet())
                        {
                            switch (input.action)
                            {
                                case TimeMachineBehaviour.TimeMachineAction.JumpToTime:
                                    ((PlayableDirector)playable.GetGraph().GetResolver()).time = input.timeToJumpTo;
                                    break;
                                default:
                                    // The indexer throws KeyNotFoundException if no Marker clip
                                    // carries this label.
                                    ((PlayableDirector)playable.GetGraph().GetResolver()).time = markerClips[input.markerToJumpTo];
                                    break;
                            }

                            // 离开片段之前不再执行, 片段离开后重置, 以便能够再次工作
                            // Executed until playback leaves the clip, then reset so that it can work again later
                            input.clipExecuted = true;
                        }
                        break;
                }

            }
            else if (inputWeight == 0f)
            {
                input.clipExecuted = false;
            }
        }
    }
}
