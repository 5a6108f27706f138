// Stand-in for Unity's Cinemachine package: the brain a camera carries, a virtual camera's lens,
// and the Timeline track that drives them. Plain holders.
using UnityEngine;
using UnityEngine.Timeline;

namespace Cinemachine
{
    public partial class CinemachineBrain : MonoBehaviour { }

    public partial struct LensSettings
    {
        public float OrthographicSize;
    }

    public partial class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens;
    }

    public partial class CinemachineTrack : TrackAsset { }
}
