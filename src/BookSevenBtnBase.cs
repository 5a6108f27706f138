using UnityEngine;
using UnityEngine.Playables;
using Evnero.Book;

//所有函数的命名必须使用预定义的独特名字。如：btnOnClick
public class BookSevenBtnBase : MonoBehaviour
{
    /// <summary>
    /// 当前时间帧
    /// </summary>
    public float jumpToTimeFrame;

    public PlayableDirector[] pd;

    // Start is called before the first frame update
    void Start()
    {
        pd = gameObject.GetComponentInParent<Page>().allPlayableDirector_;
    }

    public virtual void btnOnClick()
    {
        for (int i = 0; i < pd.Length; i++)
        {
            // Frames are counted at 60 per second: a jumpToTimeFrame of 120 puts every director at
            // 2 seconds.
            pd[i].time = (jumpToTimeFrame / 60);
        }
    }
}
