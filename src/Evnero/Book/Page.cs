/*
 * A component on each page object that stores the page's texts, timelines, click particle, effect
 * settings and flip modes, and lets BookManager rewind, pause and resume the page's timelines as
 * it moves in and out of view. Pausing records which directors were playing, so resuming restarts
 * only those. Each frame it also casts a 2D ray under any mouse click that is not over UI, and
 * runs the logic of the InteractiveObject it hits.
 */
using UnityEngine;
using UnityEngine.Playables;
using System.Collections.Generic;

/// <summary>
/// 用来对Page进行数据存储，挂载在当前显示的页面对象GameObject上！
/// </summary>
namespace Evnero.Book
{

    public class Page : MonoBehaviour
    {

        [Header("页面时间轴对象统计")]
        //页面上所有的timeline
        public PlayableDirector[] allPlayableDirector_;
        //该页面文本
        [Multiline]
        [Header("文本配置")]
        public string[] texts_;
        //每一页的粒子.粒子必须设置成播放完毕后会自己清除。不设置会重叠到一起
        [Header("点击显示粒子(必须设置为播放完毕自动释放,否则将不进行创建)")]
        public ParticleSystem touchParticle_;

        [CustomLabel("特效图片")]
        public Sprite effectSprite;

        [CustomLabel("特效材质")]
        public Material effectMat;

        //暂停之前正在播放的时间轴集合
        List<PlayableDirector> playingBeforePausePlayableDirector_;

        //页面时间线的播放暂停状态
        public enum BookTimeLineState
        {
            isPause = 0,
            isplay = 1
        }

        [Header("鼠标滑动方式，1.左右翻书，3.上下翻书，2.全屏滑动不翻书")]
        [CustomLabel("鼠标滑动")]
        public SystemDefine.MouseSlideType mouseSlideType;

        [Header("允许使用的翻书方式，1.只允许按键，2.滑屏和按键均可")]
        [CustomLabel("翻书类型")]
        public SystemDefine.FlipBookType flipBookType = SystemDefine.FlipBookType.BtnAndSlide;


        /// <summary>
        /// Set to isPause once any director is paused and back to isplay after a resume. It stops
        /// both methods from running twice in a row.
        /// </summary>
        [HideInInspector]
        public BookTimeLineState timeLineState;

        
        public void Awake()
        {
            // Created in Awake so the list exists before BookManager pauses the freshly
            // instantiated page.
            playingBeforePausePlayableDirector_ = new List<PlayableDirector>();
            timeLineState = BookTimeLineState.isplay;
            
        }

        public void Start()
        {
            
        }

        /// <summary>
        /// Null entries in the director array are skipped here and in the methods below.
        /// </summary>
        public void SetAllTimeLineEnable(bool enable)
        {
            for (int i = 0; i < allPlayableDirector_.Length; i++)
            {
                if (allPlayableDirector_[i] != null)
                {
                    allPlayableDirector_[i].enabled = enable;
                }
            }
        }

        public void ResetAllTimelines()
        {
            for (int j = 0; j < allPlayableDirector_.Length; j++)
            {
                if (allPlayableDirector_[j] != null)
                {
                    // Only moves the time to the start; the pose changes when Evaluate runs.
                    allPlayableDirector_[j].time = 0;
                }
            }
        }

        public void EvaluateAllTimelines()
        {
            for (int j = 0; j < allPlayableDirector_.Length; j++)
            {
                if (allPlayableDirector_[j] != null)
                {
                    allPlayableDirector_[j].Evaluate();
                }
            }
        }

        public void PauseAllPlayingTimeLines()
        {
            // A second pause while already paused keeps the first list, so a resume still restarts
            // the original set.
            if (timeLineState == BookTimeLineState.isPause) return;

            playingBeforePausePlayableDirector_.Clear();
            for (int i = 0; i < allPlayableDirector_.Length; i++)
            {
                if (allPlayableDirector_[i] != null)
                {
                    if (allPlayableDirector_[i].state == PlayState.Playing)
                    {
                        allPlayableDirector_[i].Pause();
                        playingBeforePausePlayableDirector_.Add(allPlayableDirector_[i]);
                        // The state turns to isPause only if at least one director was playing.
                        // With none playing it stays isplay, and the next resume returns at once.
                        timeLineState = BookTimeLineState.isPause;
                    }
                }
            }
        }

        public void ResumePausedTimeLines()
        {

            if (timeLineState == BookTimeLineState.isplay) return;
            for (int i = 0; i < playingBeforePausePlayableDirector_.Count; i++)
            {
                //简单恢复
                playingBeforePausePlayableDirector_[i].Resume();
                timeLineState = BookTimeLineState.isplay;
            }
            playingBeforePausePlayableDirector_.Clear();
        }

        public void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                UnityEngine.Debug.Log("Collider2D检测方法，鼠标点击成功");
                // Clicks over UI elements are ignored, so button presses do not trigger page
                // objects.
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    UnityEngine.Debug.Log("Collider2D检测方法，鼠标点击成功" + UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject());
                    //获取物体，并判断是否含有交互性脚本
                    RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                    // A zero-direction ray tests only the world point under the cursor.
                    if (hit.collider != null)
                    {
                        UnityEngine.Debug.Log("Collider2D检测方法，物体检测成功 name = " + hit.collider.gameObject.name);
                        InteractiveObject interact = hit.collider.GetComponent<InteractiveObject>();
                        if (interact != null)
                        {
                            interact.DoInteractiveLogic();
                            // Outside WorkScene, an interaction also sets the reading scene's flip
                            // state to isNotFlip.
                            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "WorkScene")
                            {
                                BookManager.GetInstance().sceneGateKeeper_.FlipState = SceneGateKeeper.FlipType.isNotFlip;

                            }
                        }
                    }
                }
            }

            if (Input.touchCount > 1 && Input.touches[0].phase == TouchPhase.Began)
            {
                Debug.Log("dsadas");
            }
        }

        
        /// <summary>
        /// Points the scene keeper's effect camera at a new screen-size render texture and feeds it
        /// to the effect panel's material as _MaskTex. The texture is also stored on the scene
        /// keeper as rdMask, and each call creates a new texture.
        /// </summary>
        public void SetEffectPanel()
        {

            BookManager.GetInstance().sceneGateKeeper_.BookEffect_panel.GetComponent<UnityEngine.UI.Image>().sprite = null;
            // The panel's material is replaced with effectMat before being saved as
            // BookEffect_mat.
            BookManager.GetInstance().sceneGateKeeper_.BookEffect_panel.GetComponent<UnityEngine.UI.Image>().material = effectMat;
            //保存初始贴图
            BookManager.GetInstance().sceneGateKeeper_.BookEffect_mat =  BookManager.GetInstance().sceneGateKeeper_.BookEffect_panel.GetComponent<UnityEngine.UI.Image>().material;
            RenderTexture texture = new RenderTexture(Screen.width, Screen.height, 1);
            BookManager.GetInstance().sceneGateKeeper_.BookEffectCamera.targetTexture = texture;
            BookManager.GetInstance().sceneGateKeeper_.BookEffect_panel.GetComponent<UnityEngine.UI.Image>().material.SetTexture("_MaskTex", texture);
            BookManager.GetInstance().sceneGateKeeper_.rdMask = texture;
        }
    }
}
