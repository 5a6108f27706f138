/*
 * At start, binds every Cinemachine track of the director's timeline to a CinemachineBrain found
 * on the scene's cameras, adding one when there is exactly one camera and none has a brain; it
 * also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Cinemachine;

[RequireComponent(typeof(PlayableDirector))]
[ExecuteAlways] // 当 timelineAsset_ 动态修改 或者 删除 track时 会调用
public class PlayableDirectorExtend : MonoBehaviour
{
    void Start()
    {
        PlayableDirector pd = GetComponent<PlayableDirector>();
        if (pd != null)
        {
            var timelineAsset = pd.playableAsset as TimelineAsset;
            if (timelineAsset != null)
            {
                //Timeline轨道属性绑定
                CinemachineBrain cineBrain = null;
                Camera[] cams = Camera.allCameras;
                // If several cameras carry a brain, the last one in the array is used.
                for (int i = 0; i < cams.Length; i++)
                {
                    CinemachineBrain cb = cams[i].GetComponent<CinemachineBrain>();
                    if (cb!=null)
                    {
                        cineBrain = cb;
                    }
                }

                if (cineBrain == null && cams.Length==1)
                {
                    cineBrain = cams[0].gameObject.AddComponent<CinemachineBrain>();
                }
                else if(cineBrain == null)
                {
                    Debug.LogWarningFormat("警告:当前场景未发现存在 CinemachineBrain 组件的摄像机,将导致虚拟摄像机镜头轨道无效");
                }
                foreach (var trackItem in timelineAsset.GetOutputTracks())
                {
                    // The exact type check skips subclasses of CinemachineTrack; with no brain
                    // found, the tracks are bound to null.
                    if (trackItem.GetType() == typeof(CinemachineTrack))
                    {
                        pd.SetGenericBinding(trackItem, cineBrain);
                    }
                }
            }
        }
    }
}
