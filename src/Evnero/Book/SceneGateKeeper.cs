/*
 * Turns the pages of an on-screen book by capturing the current, previous and next pages as
 * textures and passing them, with a progress value, to two curl shaders on overlay panels. Each
 * Update runs the FlipType state machine in FlipStateDetector. A drag goes isNotFlip → isFlipBegin
 * → isFlipKeep → isFlipOver, while the arrow buttons or a quick flick go isAutoFlipBegin →
 * isAutoFlipKeep → isAutoFlipOver. CanFlipBookOrNo then keeps the arrows disabled for
 * SystemDefine.FlipWaitTime. Page changes, timeline pausing and each page's input mode come from
 * the BookManager singleton, which Awake registers with. On pages set to AllAroundNotFlip, a drag
 * instead stamps pooled brushes along curved strokes, and a pixel count of rdMask on release
 * decides whether to dismiss the effect panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Evnero.Book
{
    /// <summary>
    /// Belongs on the book's main camera object: Awake takes its Camera for snapshots and
    /// orthographic size, and Unity calls OnPostRender, which recycles brushes, only on scripts
    /// attached to a camera.
    /// </summary>
    public class SceneGateKeeper : MonoBehaviour
    {
        /// <summary>
        /// The dictionary is cleared before each press adds the entry under key, key is raised
        /// before each later Add, and release resets key to 0, so an Add never meets a key that is
        /// already present.
        /// </summary>
        private Dictionary<int, Vector2> keepPointDic = new Dictionary<int, Vector2>();
        //左翻页 右添页
        public bool canLeftToRight = true;   //当前页是否可以左翻页到上一页
        /// <summary>
        /// ButtonActive rewrites both flags from the page index on every idle frame, so a value set
        /// from outside holds only until the next isNotFlip frame.
        /// </summary>
        public bool canRightToLeft = true;   //当前页是否可以右翻页到下一页
        private int brushSize = 20;
        /// <summary>
        /// In drawing mode this sets both the spacing in pixels between brush stamps along a stroke
        /// and the world scale of each stamp; with the default of 2, a 10 px move is split into 5
        /// segments.
        /// </summary>
        public float radius = 2f;

        /// <summary>
        /// Brushes move from the pool to activeBrushes in InstanceBrush and back in
        /// RecycleActiveBrushes; a new one is instantiated only when the pool is empty.
        /// </summary>
        private List<GameObject> brushesPool = new List<GameObject>();
        private List<GameObject> activeBrushes = new List<GameObject>();
        //绘画开始事件
        public delegate void DrawHandler(Vector2 pos);
        /// <summary>
        /// Raised in drawing mode with world positions from VectorTransfer: onStartDraw on press,
        /// drawing on each held frame that stamps brushes, onEndDraw on release.
        /// </summary>
        public event DrawHandler onStartDraw;
        //绘画停止事件
        public event DrawHandler onEndDraw;

        public event DrawHandler drawing;
        private Camera cam;    //当前相机
        /// <summary>
        /// True means the flip goes to the previous page, with the pointer moving right; false
        /// means the next page. The arrow buttons and the release handler set it.
        /// </summary>
        private bool isLeftToRight;    //判断是不是要右滑到上一页
                                       /// <summary>
                                       /// 当前页
                                       /// </summary>
        private Texture2D currTexture;
        /// <summary>
        /// 后一页
        /// </summary>
        private Texture2D nextTexture;
        /// <summary>
        /// 前一页
        /// </summary>
        private Texture2D preTexture;
        /// <summary>
        /// Auto-flip progress that changes by 1.5 per second, rising for forward flips and falling
        /// for backward ones, and reset to 0 once the page has changed.
        /// </summary>
        private float t = 0;
        /// <summary>
        /// 鼠标第一次按下的时候,鼠标的位置
        /// </summary>
        private Vector2 startPoint;
        private int key;
        /// <summary>
        /// 翻页完成后,记录最后一次鼠标的位置
        /// </summary>
        private Vector2 finalPoint;
        /// <summary>
        /// 每次保存鼠标的位置
        /// </summary>
        private Vector2 currPoint;
        /// <summary>
        /// Seconds since a release last zeroed it. It grows in isNotFlip, isFlipBegin and
        /// isFlipKeep, and it decides both whether a press may start a drag and which release case
        /// applies.
        /// </summary>
        private float MouseKeepTime;    //计时器
        private float time2;            //计时器
        private bool isSucceed;         //是否可以判断成功
        /// <summary>
        /// time1 holds the shader's current progress and time2 the running offset that
        /// BookFlipEffectOver adds to it; both are zeroed on press and on release.
        /// </summary>
        private float time1;            //计时器
        /// <summary>
        /// 书页不允许点击的时间
        /// </summary>
        private float FlipWaitTime;

        /// <summary>
        /// 点了左右箭头，不得进行拖动操作
        /// </summary>
        private bool isFlipWait; //在自动翻动书的时候，翻动效果播放完毕之前，这个变量为true,避免玩家趁此时间再次翻动书页
        /// <summary>
        /// 等待开始页面为true
        /// </summary>
        private bool isStart;
        /// <summary>
        ///背的视频播放特效为true
        /// </summary>
        private bool isBookEffectPlay;
        /// <summary>
        /// 用来脱离书的UIworks场景为true
        /// </summary>
        public bool TestScene_;
        #region UI组件和成员变量
        public GameObject brushGroup;            //画刷组
        public Camera prePageCamera;
        public Camera nextPageCamera;
        public Camera BookEffectCamera;
        public Text currentTextControl_;
        public Text preTextControl_;
        public Text nextTextControl_;
        public PlayableDirector backGroundMusicPD_;
        public AudioTrack backGroundMusicTrack_;

        /// <summary>
        /// The code treats the shader value "time" as running between -0.1 and 0.9. Forward flips
        /// rise from -0.1 with the current page as sourceTex and the next as targetTex. Backward
        /// flips fall from about 0.9 with the previous page as sourceTex and the current one as
        /// targetTex.
        /// </summary>
        public GameObject BookFlip_panel;
        public Material BookFlip_mat;
        public GameObject BookFlipBlackGround_panel;
        public Material BookFlipBlackGround_mat;

        public GameObject BookStart_panel;
        public Material BookStart_mat;

        public GameObject BookEffect_panel;
        public Material BookEffect_mat;
        #region 显示左右箭头按钮组件
        public Image _prebtnL;
        public Image _prebtnR;
        public Image _prebtnQuit;
        public Image _nextbtnL;
        public Image _nextbtnR;
        public Image _nextbtnQuit;
        public Image _currbtnL;
        public Image _currbtnR;

        public GameObject btnR_panel;
        public GameObject btnL_panel;
        public GameObject prebtnL_panel;
        public GameObject nextbtnR_panel;
        #endregion
        #region 响应左右箭头的按钮
        public Button R_btn;
        public Button L_btn;
        #endregion
        #endregion
        /// <summary>
        /// Snapshot targets created at screen size in Awake and reused for every capture; each
        /// capture copies one into a new Texture2D.
        /// </summary>
        private RenderTexture preTex;
        private RenderTexture nextTex;
        private RenderTexture currTex;
        /// <summary>
        /// Auto states play a curl at a fixed speed, started by an arrow or a flick. The other flip
        /// states follow a drag and then finish or cancel it. isNotFlip is the idle state that
        /// reads new input.
        /// </summary>
        public enum FlipType
        {
            isAutoFlipBegin,
            isAutoFlipKeep,
            isAutoFlipOver,
            isFlipBegin,
            isFlipKeep,
            isFlipOver,
            isNotFlip,
        }
        /// <summary>
        /// The arrows and FlipBookMouseDownEvent start a flip only from isNotFlip, so only one flip
        /// runs at a time.
        /// </summary>
        public FlipType FlipState = FlipType.isNotFlip;

        /// <summary>
        /// 蒙版判断
        /// </summary>
        public RenderTexture rdMask;
        /// <summary>
        /// Keeps the neighbour-page cameras at this camera's size so that their snapshots frame
        /// pages the same way as the current page. cam is assigned in Awake, which skips that step
        /// when TestScene_ is set.
        /// </summary>
        public void SetSceneOrthographicSize(float s)
        {
            prePageCamera.orthographicSize = s;
            nextPageCamera.orthographicSize = s;
            cam.orthographicSize = s;
        }
        /// <summary>
        /// 单书使用时，响应图书管理器的信号， 改变当前页的文本显示
        /// </summary>
        /// <param name="s"></param>
        public void ChangeCurrentPageShowText(string s)
        {
            currentTextControl_.text = s;
        }
        public void Awake()
        {
            // With TestScene_ set, none of the setup runs: cam and the render textures stay
            // unassigned, and Update also returns at once.
            if (TestScene_)
                return;

            BookStart_panel.SetActive(true);
            // The start panel begins fully covered at _time 0, and Hide raises the value step by
            // step.
            BookStart_mat.shader = Shader.Find("Book/BookStartEffect");
            BookStart_mat.SetTexture("_tex", BookManager.GetInstance().loadInterface);
            Debug.Log("Awake ++++++++++++++++++" + BookManager.GetInstance().loadInterface);
            BookStart_mat.SetFloat("_time", 0);
            startEffectTime = 0;
            isStart = true;
            // The poll waits for BookManager to have a current page before the reveal plays. Until
            // the reveal ends, isStart keeps the idle state from reading input.
            StartCoroutine(HideBookPanel());

            BookManager.GetInstance().
                InitWhenReadBookSceneLoad(this,
                                            prePageCamera.transform,
                                            nextPageCamera.transform, BookStart_mat, BookStart_panel);
            BookManager.GetInstance().
                InitTextShower(currentTextControl_, preTextControl_, nextTextControl_);
            cam = this.GetComponent<Camera>();
            nextTex = new RenderTexture(Screen.width, Screen.height, 1);
            currTex = new RenderTexture(Screen.width, Screen.height, 1);
            preTex = new RenderTexture(Screen.width, Screen.height, 1);
        }
        /// <summary>
        /// Checks once a second, holding _time at 0, until BookManager.currentPage_ is set. It then
        /// pauses that page's timelines behind the start panel and starts Hide. Each retry starts a
        /// new coroutine instead of looping inside this one.
        /// </summary>
        IEnumerator HideBookPanel()
        {
            yield return new WaitForSeconds(1);
            if (BookManager.GetInstance().currentPage_ == null)
            {
                BookStart_mat.SetFloat("_time", 0);
                startEffectTime = 0;
                StartCoroutine(HideBookPanel());
            }
            else
            {
                BookManager.GetInstance().currentPage_.PauseAllPlayingTimeLines();
                startEffectTime = 0;
                StartCoroutine(Hide());
            }
        }
        /// <summary>
        /// Each step adds 0.06 to _time, at least 0.01 s apart. Sixteen steps reach 0.96, so the
        /// seventeenth (1.02) passes 0.97, which closes the panel and clears isStart. The idle
        /// branch of FlipStateDetector then resumes the paused timelines.
        /// </summary>
        IEnumerator Hide()
        {
            yield return new WaitForSeconds(0.01f);
            startEffectTime +=0.06f;
            BookStart_mat.SetFloat("_time", startEffectTime);

            if (BookStart_mat.GetFloat("_time") > 0.97)
            {
                isStart = false;
                BookStart_panel.SetActive(false);
                startEffectTime = 0;
            }
            else
            {
                StartCoroutine(Hide());
            }
        }

        /// <summary>
        /// Replaces the director's timeline content with a single audio track that plays ac, using
        /// mode for playback past the end. A null clip, director or asset returns before any
        /// change. An asset that is not a TimelineAsset still gets the new extrapolation mode,
        /// which is set before the type check.
        /// </summary>
        public void CreateBackGroundMusicTrack(AudioClip ac,DirectorWrapMode mode)
        {
            if (ac == null)
                return;

            if (backGroundMusicPD_ == null)
                return;

            if (backGroundMusicPD_.playableAsset == null)
                return;
            backGroundMusicPD_.extrapolationMode = mode;
            TimelineAsset asset = backGroundMusicPD_.playableAsset as TimelineAsset;
            if (asset != null)
            {
                // Deletes from the highest index down so each removal leaves the indices still to
                // visit unchanged; the tracks are removed from the assigned asset object itself.
                for (int i = asset.rootTrackCount - 1; i >= 0; --i)
                {
                    asset.DeleteTrack(asset.GetRootTrack(i));
                }
                //删除所有Track后添加新的track并设置音频源
                AudioTrack track = asset.CreateTrack<AudioTrack>(null, "BackGroundMusicTrack");
                track.CreateClip(ac);
                backGroundMusicPD_.Play();
            }
        }

        void Start()
        {
            InitUI();
            // With this on, touches also drive the Input mouse calls that the flip and drawing
            // code reads.
            Input.simulateMouseWithTouches = true;
        }
        void InitUI()
        {
            // In the scene named WorkScene nothing is set up. With TestScene_ set, the arrow and
            // effect panels are switched on and left on. Otherwise the listeners are added and the
            // flip and effect panels end up inactive.
            if (SceneManager.GetActiveScene().name == "WorkScene")
                return;
            btnL_panel.SetActive(true);
            btnR_panel.SetActive(true);
            prebtnL_panel.SetActive(true);
            nextbtnR_panel.SetActive(true);
            BookEffect_panel.SetActive(true);

            if (TestScene_)
                return;
            nextPageCamera.orthographicSize = cam.orthographicSize;
            prePageCamera.orthographicSize = cam.orthographicSize;
            // Both arrows act only from isNotFlip. Both set isFlipWait, so drags are refused and
            // CanFlipBookOrNo disables the arrows until its wait has passed.
            L_btn.onClick.AddListener(() =>
            {
                if (FlipState != FlipType.isNotFlip)
                    return;
                FlipState = FlipType.isAutoFlipBegin;
                isLeftToRight = true;
                isFlipWait = true;

            });
            R_btn.onClick.AddListener(() =>
            {
                if (FlipState != FlipType.isNotFlip)
                    return;
                FlipState = FlipType.isAutoFlipBegin;
                isLeftToRight = false;
                isFlipWait = true;
            });
            BookFlip_panel.SetActive(false);
            BookFlipBlackGround_panel.SetActive(false);
            BookEffect_panel.SetActive(false);
            FlipState = FlipType.isNotFlip;


        }

        /// <summary>
        /// Order matters: touch particles come first, then the drag-time flag, then the state
        /// machine. CanFlipBookOrNo runs last, so its disabling of the arrows overrides the
        /// enabling ButtonActive did earlier in the same frame.
        /// </summary>
        void Update()
        {
            if (TestScene_)
                return;

            if (Input.touchCount > 0)
            {
                // Spawns one copy per frame while any touch is down, at the first touch with z set
                // to 0. Only a system whose stop action is Destroy is copied, so each copy removes
                // itself after it stops.
                ParticleSystem effectPS = BookManager.GetInstance().currentPage_.touchParticle_;
                if (effectPS != null)
                {
                    if (effectPS.main.stopAction == ParticleSystemStopAction.Destroy)
                    {
                        ParticleSystem particle = Instantiate(effectPS);
                        Vector3 pos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.touches[0].position);
                        pos.z = 0;
                        particle.transform.position = pos;
                    }
                }
            }

            // FlipBookMouseDownEvent reads this in the same frame: a press can start a drag only
            // after more than 0.5 s since a release last zeroed MouseKeepTime.
            isButtonDownKeepTimeOver = MouseKeepTime > 0.5f ? true : false;

            FlipStateDetector();
            CanFlipBookOrNo();

        }

        void ButtonActive()
        {
            // Maps the page index to the arrow panels and the two flip flags. With 10 pages,
            // indices 2 to 7 show everything, 1 hides the outer left panel, 0 hides the left arrow
            // and forbids going back, 8 hides the outer right panel, and 9 hides the right arrow
            // and forbids going forward. The branches are tried in order, so in a three-page book
            // index 1 takes the page == 1 branch.
            int page = BookManager.GetInstance().currentReadPageIndex_;
            int size = BookManager.GetInstance().bookPageCount_;
            // These enable lines read the flags before the branches below update them, so a change
            // shows on the next call.
            if (!canLeftToRight)
            {
                L_btn.enabled = false;
            }
            else
            {
                L_btn.enabled = true;
            }

            if (!canRightToLeft)
            {
                R_btn.enabled = false;
            }
            else
            {
                R_btn.enabled = true;
            }

            if (page > 1 && page < size - 2)
            {
                btnL_panel.SetActive(true);
                btnR_panel.SetActive(true);
                prebtnL_panel.SetActive(true);
                nextbtnR_panel.SetActive(true);
                canLeftToRight = true;
                canRightToLeft = true;
            }
            else if (page == 1)
            {
                prebtnL_panel.SetActive(false);
                btnL_panel.SetActive(true);
                canLeftToRight = true;
                canRightToLeft = true;
            }
            else if (page == 0)
            {
                btnL_panel.SetActive(false);
                canLeftToRight = false;
                canRightToLeft = true;
            }
            else if (page == size - 2)
            {
                nextbtnR_panel.SetActive(false);
                btnR_panel.SetActive(true);
                canLeftToRight = true;
                canRightToLeft = true;
            }
            else if (page == size - 1)
            {
                btnR_panel.SetActive(false);
                canLeftToRight = true;
                canRightToLeft = false;
            }
            else
            {
                Debug.LogError("索引出错,当前索引" + page);
            }

        }

        //翻书状态检测操作
        public void FlipStateDetector()
        {

            // Called once per Update. MouseDownEvent runs in most states, so the release that ends
            // a drag and input during a finishing curl are still seen.
            switch (FlipState)
            {
                case FlipType.isAutoFlipBegin:
                    // Input is read before the capture, in the same frame.
                    MouseDownEvent();
                    BookFlipEffectAutoBegin();
                    break;
                case FlipType.isAutoFlipKeep:
                    BookFlipEffectAutoKeep();
                    break;
                case FlipType.isAutoFlipOver:
                    // Both panels close after 0.1 s. isFlipWait makes the arrows stay disabled and
                    // drags be refused for SystemDefine.FlipWaitTime after the auto flip.
                    StartCoroutine(CloseBookFlipEffect(BookFlip_panel));
                    StartCoroutine(CloseBookFlipEffect(BookFlipBlackGround_panel));
                    isFlipWait = true;
                    FlipState = FlipType.isNotFlip;

                    break;
                case FlipType.isFlipBegin:
                    MouseKeepTime += Time.deltaTime;
                    MouseDownEvent();
                    BookFlipEffectBegin();
                    break;
                case FlipType.isFlipKeep:
                    MouseDownEvent();
                    MouseKeepTime += Time.deltaTime;
                    BookFlipEffctKeep();
                    break;
                case FlipType.isFlipOver:
                    BookFlipEffectOver();
                    MouseDownEvent();
                    break;
                case FlipType.isNotFlip:
                    // Idle time counts too, so a press 0.5 s after the last release can begin a drag.
                    MouseKeepTime += Time.deltaTime;
                    // Works out the arrow panels and flip flags again from the current index on
                    // every idle frame.
                    ButtonActive();
                    // Input and timeline resuming wait until the start effect has ended and a
                    // current page exists. Timelines paused by a capture or by HideBookPanel
                    // resume here once the machine is idle.
                    if (!isStart)
                    {
                        if (BookManager.GetInstance().currentPage_ != null)
                        {
                            MouseDownEvent();
                            if (BookManager.GetInstance().currentPage_.timeLineState == Page.BookTimeLineState.isPause)
                                BookManager.GetInstance().currentPage_.ResumePausedTimeLines();
                        }
                    }

                    // Any idle frame that finds the overlay panels active turns them off,
                    // whichever path led back to idle.
                    if (BookFlip_panel.activeInHierarchy == true)
                    {
                        BookFlip_panel.SetActive(false);
                    }

                    if (BookFlipBlackGround_panel.activeInHierarchy == true)
                    {
                        BookFlipBlackGround_panel.SetActive(false);
                    }

                    break;
                default:
                    break;
            }
        }

        public void BookFlipEffectBegin()
        {
            // Runs on the frame after a press set isFlipBegin, so the snapshots show the page at
            // that moment; the capture also pauses the page's timelines.
            if (FlipState != FlipType.isFlipBegin)
                return;

            // Both captures run on a drag start, because the drag direction is not yet known. The
            // second call overwrites currTexture with an equal snapshot. Each call destroys the
            // Texture2D objects that its new ones replace.
            nextTexture = CameraTextureAndPauseTimeLines(true, out currTexture);
            preTexture = CameraTextureAndPauseTimeLines(false, out currTexture);
            // Shaders are looked up by name on each drag start, so both must be findable by
            // Shader.Find at runtime.
            BookFlip_mat.shader = Shader.Find("Book/BookFlip");
            BookFlipBlackGround_mat.shader = Shader.Find("Book/BookFlipBlackGround");
            FlipState = FlipType.isFlipKeep;

        }

        /// <summary>
        /// 照相机图片转成2D图片
        /// </summary>
        /// <param name="leftToRight"></param>
        /// <param name="curr"></param>
        /// <returns></returns>
        public Texture2D CameraTextureAndPauseTimeLines(bool leftToRight, out Texture2D curr)
        {
            //当前像机的图片
            cam.targetTexture = currTex;
            // Renders this camera into currTex on demand and copies the result through
            // RenderTexture.active into a new Texture2D that becomes curr. Clearing targetTexture
            // afterwards makes the camera draw to the screen again.
            cam.Render();
            RenderTexture.active = currTex;
            Texture2D temp;
            Destroy(currTexture);
            Texture2D _currTexture = new Texture2D(currTex.width, currTex.height);
            _currTexture.ReadPixels(new Rect(0, 0, currTex.width, currTex.height), 0, 0);
            _currTexture.Apply();
            cam.targetTexture = null;

            // false captures the previous page and true the next. The returned texture stays null
            // when BookManager has no page on that side.
            if (!leftToRight)
            {
                Destroy(preTexture);
                temp = null;
                if (BookManager.GetInstance().prePage_ != null)
                {
                    prePageCamera.targetTexture = preTex;
                    // The neighbour page object is active only for this one render, so it never
                    // shows in the normal view.
                    BookManager.GetInstance().prePage_.gameObject.SetActive(true);
                    prePageCamera.Render();
                    BookManager.GetInstance().prePage_.gameObject.SetActive(false);
                    RenderTexture.active = preTex;
                    // Sized to preTex, the render texture it reads, which keeps its Awake size
                    // when the screen size changes.
                    Texture2D texture = new Texture2D(preTex.width, preTex.height);
                    texture.ReadPixels(new Rect(0, 0, preTex.width, preTex.height), 0, 0);
                    texture.Apply();
                    temp = texture;
                    prePageCamera.targetTexture = null;
                }
            }
            else
            {
                Destroy(nextTexture);
                temp = null;
                if (BookManager.GetInstance().nextPage_ != null)
                {
                    nextPageCamera.targetTexture = nextTex;

                    BookManager.GetInstance().nextPage_.gameObject.SetActive(true);
                    nextPageCamera.Render();
                    BookManager.GetInstance().nextPage_.gameObject.SetActive(false);
                    RenderTexture.active = nextTex;
                    Texture2D texture = new Texture2D(nextTex.width, nextTex.height);
                    texture.ReadPixels(new Rect(0, 0, nextTex.width, nextTex.height), 0, 0);
                    texture.Apply();
                    temp = texture;
                    nextPageCamera.targetTexture = null;
                }
            }
            // Pausing here freezes the current page's timelines under the curl. They resume when
            // the flip completes, or when the idle state finds them paused.
            BookManager.GetInstance().currentPage_.PauseAllPlayingTimeLines();
            curr = _currTexture;
            return temp;
        }
        public void BookFlipEffctKeep()
        {
            MouseKeepTime += Time.deltaTime;
            currPoint = Input.mousePosition;
            // Only samples more than 5 px from the start go into keepPointDic and finalPoint, but
            // more than 2 px already updates the curl, so a press that moves 2 px or less shows no
            // curl.
            if (Mathf.Abs(currPoint.x - startPoint.x) > 5)
            {
                key += 1;
                keepPointDic.Add(key, currPoint);
                finalPoint = currPoint;
            }
            if (Mathf.Abs(currPoint.x - startPoint.x) > 2)
            {
                BookFlipEffect();
            }
            Debug.Log("BookFlipEffctKeep");
            // When the pointer crosses startPoint in a forbidden direction, startPoint follows it.
            // On page 0, dragging right from x 100 to 300 moves startPoint to 300, so moving back
            // to 250 gives moveDis -50 and starts a forward curl at once.
            if (canLeftToRight == false && Input.mousePosition.x > startPoint.x)
            {
                startPoint = Input.mousePosition;
            }
            if (canRightToLeft == false && Input.mousePosition.x < startPoint.x)
            {
                startPoint = Input.mousePosition;
            }

        }

        /// <summary>
        /// 翻书结束,显示最后一个页面
        /// </summary>
        private void BookFlipEffectOver()
        {
            Debug.Log("BookFlipEffectOver");

            // Finishes a released drag, starting from the shader's current progress. Forward:
            // time2 gains Time.deltaTime here, and MouseDownEvent, called after this in the
            // isFlipOver case, adds another. The step per frame therefore grows until time passes
            // 0.9. Backward: the subtraction here and MouseDownEvent's addition cancel between
            // frames, so time falls by about one frame time per frame until it passes -0.1.
            if (!isLeftToRight)
            {
                time1 = BookFlip_mat.GetFloat("time");
                time2 += Time.deltaTime;
                BookFlip_mat.SetFloat("time", time2 + time1);
                BookFlipBlackGround_mat.SetFloat("time", time2 + time1);
                if (BookFlip_mat.GetFloat("time") > 0.9f)
                {
                    //继续播放当前书页上的视频（Timelines）
                    BookManager.GetInstance().currentPage_.ResumePausedTimeLines();

                    //加载下一页的内容
                    BookManager.GetInstance().ShowNextPage();
                    // The overlay closes after BookManager has switched pages. Returning to
                    // isNotFlip with isFlipWait set then blocks drags and the arrows for
                    // SystemDefine.FlipWaitTime.
                    StartCoroutine(CloseBookFlipEffect(BookFlip_panel));
                    StartCoroutine(CloseBookFlipEffect(BookFlipBlackGround_panel));
                    FlipState = FlipType.isNotFlip;

                    keepPointDic.Clear();
                    isFlipWait = true;
                }
            }
            else if (isLeftToRight)
            {
                time1 = BookFlip_mat.GetFloat("time");
                time2 -= Time.deltaTime;
                BookFlip_mat.SetFloat("time", time1 + time2);
                BookFlipBlackGround_mat.SetFloat("time", time1 + time2);
                Debug.Log("time = " + BookFlip_mat.GetFloat("time"));
                if (BookFlip_mat.GetFloat("time") < -0.1f)
                {
                    //继续播放当前书页上的视频（Timelines）
                    BookManager.GetInstance().currentPage_.ResumePausedTimeLines();

                    BookManager.GetInstance().ShowPrePage();
                    StartCoroutine(CloseBookFlipEffect(BookFlip_panel));
                    StartCoroutine(CloseBookFlipEffect(BookFlipBlackGround_panel));
                    FlipState = FlipType.isNotFlip;
                    keepPointDic.Clear();
                    isFlipWait = true;
                }
            }

        }

        public void CanFlipBookOrNo()
        {
            // While isFlipWait holds, both arrows are disabled every frame. Once FlipWaitTime
            // passes SystemDefine.FlipWaitTime, they are enabled, the flag clears and the timer
            // goes back to 0. Setting isFlipWait while it is already true does not restart the
            // count.
            if (!isFlipWait)
                return;
            FlipWaitTime += Time.deltaTime;

            //翻页自动播放过程中 设定L_btn R_btn 为false
            L_btn.enabled = false;
            R_btn.enabled = false;

            //点击之后，翻页过程中结束后SystemDefine.FlipWaitTime 时间位后允许点击，考虑到变化时间过短，人 眼反应不过来的时间
            if (FlipWaitTime > SystemDefine.FlipWaitTime)
            {
                L_btn.enabled = true;
                R_btn.enabled = true;
                isFlipWait = false;
                FlipWaitTime = 0;
            }

        }

        public void BookFlipEffect()
        {
            // Turns the drag distance into shader progress. A leftward drag curls forward with
            // time = |moveDis|/width - 0.1; a rightward drag curls backward with time = 0.9 -
            // moveDis/width. On a 1000 px screen, a 400 px drag gives 0.3 forward or 0.5 backward.
            // When a direction is forbidden, both textures are the current page and time is pinned
            // at that direction's no-progress end.
            float moveDis = currPoint.x - startPoint.x;
            if (canLeftToRight == false)
            {
                if (moveDis > 0)
                {
                    BookFlip_mat.SetTexture("sourceTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                    BookFlip_mat.SetTexture("targetTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);
                    BookFlip_mat.SetFloat("time", -0.1f);
                    BookFlipBlackGround_mat.SetFloat("time", -0.1f);

                }
                if (moveDis < 0)
                {
                    float time = (Mathf.Abs(moveDis) / Screen.width) - 0.1f;
                    BookFlip_mat.SetTexture("sourceTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                    BookFlip_mat.SetTexture("targetTex", nextTexture);
                    BookFlipBlackGround_mat.SetTexture("targetTex", nextTexture);
                    BookFlip_mat.SetFloat("time", time);
                    BookFlipBlackGround_mat.SetFloat("time", time);
                }
            }
            if (canRightToLeft == false)
            {
                if (moveDis < 0)
                {
                    BookFlip_mat.SetTexture("sourceTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                    BookFlip_mat.SetTexture("targetTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);
                    BookFlip_mat.SetFloat("time", 0.9f);
                    BookFlipBlackGround_mat.SetFloat("time", 0.9f);

                }
                if (moveDis > 0)
                {
                    float time = (moveDis) / Screen.width - 0.1f;
                    BookFlip_mat.SetTexture("sourceTex", preTexture);
                    BookFlipBlackGround_mat.SetTexture("sourceTex", preTexture);
                    BookFlip_mat.SetTexture("targetTex", currTexture);
                    BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);
                    BookFlip_mat.SetFloat("time", 0.8f - time);
                    BookFlipBlackGround_mat.SetFloat("time", 0.8f - time);
                }
            }
            // With both directions allowed, these branches apply the same formulas as the allowed
            // halves above.
            if (moveDis > 0 && canRightToLeft == true && canLeftToRight == true)
            {
                float time = ((moveDis) / Screen.width) - 0.1f;
                BookFlip_mat.SetTexture("sourceTex", preTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", preTexture);
                BookFlip_mat.SetTexture("targetTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);
                BookFlip_mat.SetFloat("time", 0.8f - time);
                BookFlipBlackGround_mat.SetFloat("time", 0.8f - time);
            }
            else if (moveDis < 0 && canRightToLeft == true && canLeftToRight == true)
            {
                float time = (Mathf.Abs((moveDis) / Screen.width)) - 0.1f;
                BookFlip_mat.SetTexture("sourceTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                BookFlip_mat.SetTexture("targetTex", nextTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", nextTexture);
                BookFlip_mat.SetFloat("time", time);
                BookFlipBlackGround_mat.SetFloat("time", time);
            }

            // Each call starts two new coroutines that show the panels a frame later, so the
            // panels appear only once a drag has passed 2 px.
            StartCoroutine(ShowBookFlipEffect(BookFlip_panel));
            StartCoroutine(ShowBookFlipEffect(BookFlipBlackGround_panel));
        }

        IEnumerator CloseBookFlipEffect(GameObject g)
        {
            // Turns g off after 0.1 s; the idle branch of FlipStateDetector may have turned it off
            // sooner.
            yield return new WaitForSeconds(0.1f);
            g.SetActive(false);
        }

        IEnumerator ShowBookFlipEffect(GameObject g)
        {
            // Waits one frame before activating, so the panel turns on only after the frame in
            // which its material was set.
            yield return null;
            g.SetActive(true);
        }

        public void ShowParticalEffect()
        {
            // Mouse counterpart of the touch spawn in Update: one copy of the current page's
            // particle at the pointer, z set to 0, copied only when its stop action destroys it.
            ParticleSystem effectPS = BookManager.GetInstance().currentPage_.touchParticle_;
            if (effectPS != null)
            {
                if (effectPS.main.stopAction == ParticleSystemStopAction.Destroy)
                {
                    ParticleSystem particle = Instantiate(effectPS);
                    Vector3 pos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    pos.z = 0;
                    particle.transform.position = pos;
                }
            }

        }


        private void FlipBookMouseDownEvent()
        {
            // Presses are ignored during any flip and during the wait after one.
            if (FlipState != FlipType.isNotFlip)
                return;

            if (isFlipWait)
                return;



            time1 = 0;
            time2 = 0;
            keepPointDic.Clear();
            // The press is recorded even when no drag starts, so a quick release can still be
            // judged as a flick in FlipBookMouseUpEvent.
            startPoint = Input.mousePosition;
            keepPointDic.Add(key, startPoint);
            finalPoint = startPoint;
            currPoint = startPoint;
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            // RaycastAll queries every raycaster of the current EventSystem. One hit tagged Button
            // is enough to keep the state idle, so pressing an arrow never starts a drag under it.
            // Without such a hit, a drag starts only when isButtonDownKeepTimeOver holds.
            EventSystem.current.RaycastAll(pointerEventData, results);
            int buttonOrNO = 0;
            foreach (RaycastResult r in results)
            {
                if (r.gameObject.tag == "Button")
                {
                    buttonOrNO++;
                    break;
                }
            }
            if (buttonOrNO == 0 && isButtonDownKeepTimeOver == true)
            {
                FlipState = FlipType.isFlipBegin;
                return;
            }
            else if (buttonOrNO == 0 && isButtonDownKeepTimeOver == false)
            {
                FlipState = FlipType.isNotFlip;
                return;
            }
            FlipState = FlipType.isNotFlip;
            buttonOrNO = 0;
        }

        private void FlipBookMouseUpEvent()
        {
            // The bookkeeping is cleared before the decision, so BookFlipEffectOver starts with
            // time2 at 0 and carries on from the shader's current time.
            time1 = 0;
            time2 = 0;
            key = 0;
            keepPointDic.Clear();
            // The release sorts into four cases by MouseKeepTime, counted from the last release. Over
            // 0.5 s with a drag over 30% of screen width finishes the curl by hand (isFlipOver). A
            // flick over 30% within 0.5 s plays the auto flip. Anything under 30% cancels. Exactly
            // 0.5 s, or a distance of exactly 30%, falls to the else branch.
            if (MouseKeepTime > 0.5f && Mathf.Abs(Input.mousePosition.x - startPoint.x) > Screen.width * 0.3 && isFlipWait == false)
            {
                // A pointer that ends right of the press means a backward flip. If this page
                // forbids that direction, the release just returns to idle.
                isLeftToRight = Input.mousePosition.x > startPoint.x ? true : false;
                if ((isLeftToRight == true && canLeftToRight == true) || (isLeftToRight == false && canRightToLeft == true))
                {
                    FlipState = FlipType.isFlipOver;
                }
                else
                {
                    FlipState = FlipType.isNotFlip;
                }
                MouseKeepTime = 0;
            }
            else if (MouseKeepTime < 0.5f && Mathf.Abs(Input.mousePosition.x - startPoint.x) > Screen.width * 0.3 && isFlipWait == false)
            {
                isLeftToRight = Input.mousePosition.x > startPoint.x ? true : false;
                if ((isLeftToRight == true && canLeftToRight == true) || (isLeftToRight == false && canRightToLeft == true))
                {
                    FlipState = FlipType.isAutoFlipBegin;
                }
                else
                {
                    FlipState = FlipType.isNotFlip;
                }
                MouseKeepTime = 0;
            }
            else if (MouseKeepTime < 0.5f && Mathf.Abs(Input.mousePosition.x - startPoint.x) < Screen.width * 0.3 && isFlipWait == false)
            {
                MouseKeepTime = 0;
                BookFlip_panel.SetActive(false);
                BookFlipBlackGround_panel.SetActive(false);
                FlipState = FlipType.isNotFlip;
                Debug.Log("Mathf.Abs(Input.mousePosition.x - startPoint.x) < Screen.width * 0.3");

            }
            else if (MouseKeepTime > 0.5f && Mathf.Abs(Input.mousePosition.x - startPoint.x) < Screen.width * 0.3 && isFlipWait == false)
            {
                MouseKeepTime = 0;
                BookFlip_panel.SetActive(false);
                BookFlipBlackGround_panel.SetActive(false);
                FlipState = FlipType.isNotFlip;
                Debug.Log("Mathf.Abs(Input.mousePosition.x - startPoint.x) < Screen.width * 0.3");
            }
            else
            {
                // Boundary values land here, as does every release while isFlipWait holds. A drag
                // still in isFlipKeep with no wait is finished toward the last sampled point; any
                // other state only hides the panels.
                MouseKeepTime = 0;
                //在FlipState为翻书之前的状态下，记录翻书状态，保证书页翻动过程中不能被点击
                if (FlipState != FlipType.isFlipKeep || isFlipWait == true)
                {
                    BookFlip_panel.SetActive(false);
                    BookFlipBlackGround_panel.SetActive(false);
                }
                else if (FlipState != FlipType.isNotFlip || isFlipWait == true)
                {
                    isLeftToRight = currPoint.x > startPoint.x ? true : false;
                    FlipState = FlipType.isFlipOver;

                }
            }
        }

        public void BookFlipEffectAutoBegin()
        {


            // Captures only the side this flip needs, binds sourceTex and targetTex as
            // BookFlipEffect does, and moves to isAutoFlipKeep in the same frame. Only the
            // backward branch assigns the background material's shader; the forward branch leaves
            // it as it is.
            if (isLeftToRight == true)
            {
                preTexture = CameraTextureAndPauseTimeLines(false, out currTexture);
                BookFlip_mat.shader = Shader.Find("Book/BookFlip");
                BookFlipBlackGround_mat.shader = Shader.Find("Book/BookFlipBlackGround");
                BookFlip_mat.SetTexture("sourceTex", preTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", preTexture);
                BookFlip_mat.SetTexture("targetTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);
                FlipState = FlipType.isAutoFlipKeep;
            }
            else
            {
                nextTexture = CameraTextureAndPauseTimeLines(true, out currTexture);
                BookFlip_mat.shader = Shader.Find("Book/BookFlip");
                BookFlip_mat.SetTexture("sourceTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                BookFlip_mat.SetTexture("targetTex", nextTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", nextTexture);
                FlipState = FlipType.isAutoFlipKeep;
            }


        }
        /// <summary>
        /// 需要播放按钮翻书效果的时候，使用此函数
        /// </summary>
        public void BookFlipEffectAutoKeep()
        {
            // Forward: time = t - 0.1 rises from -0.1 and passes 0.9 once t exceeds 1, about 0.67
            // s. Backward: time = 1 + t falls from 1 and passes -0.1 once t is below -1.1, about
            // 0.73 s. When the limit is passed, the timelines resume, BookManager switches page, t
            // resets, and isAutoFlipOver closes the panels on the next frame.
            if (FlipState != FlipType.isAutoFlipKeep)
                return;

            // These start again on every frame of the flip, and each one shows the panels one
            // frame later.
            StartCoroutine(ShowBookFlipEffect(BookFlip_panel));
            StartCoroutine(ShowBookFlipEffect(BookFlipBlackGround_panel));
            if (isLeftToRight)
            {
                t -= Time.deltaTime * 1.5f;
                BookFlip_mat.SetFloat("time", (1 + t));
                BookFlipBlackGround_mat.SetFloat("time", (1 + t));
                BookFlip_mat.SetTexture("sourceTex", preTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", preTexture);
                BookFlip_mat.SetTexture("targetTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", currTexture);

                if (BookFlip_mat.GetFloat("time") < -0.1f)
                {
                    //继续播放当前书页上的视频（Timelines）
                    BookManager.GetInstance().currentPage_.ResumePausedTimeLines();
                    BookManager.GetInstance().ShowPrePage();
                    t = 0;
                    FlipState = FlipType.isAutoFlipOver;
                }
            }
            else
            {
                t += Time.deltaTime * 1.5f;
                BookFlip_mat.SetFloat("time", (t - 0.1f));
                BookFlipBlackGround_mat.SetFloat("time", (t - 0.1f));
                BookFlip_mat.SetTexture("sourceTex", currTexture);
                BookFlipBlackGround_mat.SetTexture("sourceTex", currTexture);
                BookFlip_mat.SetTexture("targetTex", nextTexture);
                BookFlipBlackGround_mat.SetTexture("targetTex", nextTexture);

                if (BookFlip_mat.GetFloat("time") > 0.9f)
                {
                    BookManager.GetInstance().currentPage_.ResumePausedTimeLines();
                    BookManager.GetInstance().ShowNextPage();
                    t = 0;
                    FlipState = FlipType.isAutoFlipOver;
                }
            }
        }
        /// <summary>
        /// 这个函数对外调用比较频繁，而U3D的触摸功能（包括模拟的鼠标输入）有点问题，会读怪异的数据，所以一返回到Notflip就读一下數據， 降低怪異數據帶來的風險
        /// </summary>
        public void MouseDownEvent()
        {
            // Each call adds a frame to time2, which BookFlipEffectOver uses when this is called
            // from isFlipOver. The rest branches on the current page's flipBookType and
            // mouseSlideType: BtnAndSlide with LeftAndRightFlip drives drag flipping, and
            // OnlyBtnFlipBook with AllAroundNotFlip drives drawing.
            time2 += Time.deltaTime;
            if(BookManager.GetInstance().currentPage_.flipBookType== SystemDefine.FlipBookType.BtnAndSlide)
            {
                switch(BookManager.GetInstance().currentPage_.mouseSlideType)
                {
                    case SystemDefine.MouseSlideType.LeftAndRightFlip:
                        {
                            if (Input.GetMouseButtonDown(0))
                            {
                                ShowParticalEffect();
                                FlipBookMouseDownEvent();
                            }
                            if (Input.GetMouseButtonUp(0))
                            {
                                FlipBookMouseUpEvent();
                            }
                            break;
                        }
                    case SystemDefine.MouseSlideType.TopAndBottomFlip:
                        {
                            Debug.LogError(string.Format("禁止在允许左右滑动翻页的时候，上下切换，flipBookType = {0},mouseSlideType = {1}",
                                    BookManager.GetInstance().currentPage_.flipBookType,
                                    BookManager.GetInstance().currentPage_.mouseSlideType
                                    ));
                            Debug.LogError("强制修改状态为只允许btn翻书，鼠标滑动左右");
                            // The page's settings are changed for good, so the OnlyBtnFlipBook
                            // check below already runs in this same call. Afterwards only the
                            // arrows and the press particles remain.
                            BookManager.GetInstance().currentPage_.flipBookType= SystemDefine.FlipBookType.OnlyBtnFlipBook;
                            BookManager.GetInstance().currentPage_.mouseSlideType = SystemDefine.MouseSlideType.LeftAndRightFlip;
                            break;
                        }
                    case SystemDefine.MouseSlideType.AllAroundNotFlip:
                        {
                            Debug.LogError(string.Format("禁止在允许左右滑动翻页的时候，全方位滑动，flipBookType = {0},mouseSlideType = {1}",
                                    BookManager.GetInstance().currentPage_.flipBookType,
                                    BookManager.GetInstance().currentPage_.mouseSlideType
                                    ));
                            Debug.LogError("强制修改状态为只允许btn翻书，鼠标滑动左右");
                            BookManager.GetInstance().currentPage_.flipBookType = SystemDefine.FlipBookType.OnlyBtnFlipBook;
                            BookManager.GetInstance().currentPage_.mouseSlideType = SystemDefine.MouseSlideType.LeftAndRightFlip;
                            break;
                        }
                    default:
                        {
                            Debug.LogError("状态异常");
                            Debug.LogError("强制修改状态为只允许btn翻书，鼠标滑动左右");
                            BookManager.GetInstance().currentPage_.flipBookType = SystemDefine.FlipBookType.OnlyBtnFlipBook;
                            BookManager.GetInstance().currentPage_.mouseSlideType = SystemDefine.MouseSlideType.LeftAndRightFlip;
                            break;
                        }
                }
            }
            if(BookManager.GetInstance().currentPage_.flipBookType == SystemDefine.FlipBookType.OnlyBtnFlipBook)
            {
                switch (BookManager.GetInstance().currentPage_.mouseSlideType)  // mouseSlideType 控制鼠标拖动操作
                {
                    case SystemDefine.MouseSlideType.TopAndBottomFlip:
                        {
                            break;
                        }
                    case SystemDefine.MouseSlideType.OnlyClick:
                        {
                            break;
                        }
                    case SystemDefine.MouseSlideType.LeftAndRightFlip:
                        {
                            if (Input.GetMouseButtonDown(0))
                            {
                                ShowParticalEffect();
                            }
                            break;
                        }
                    case SystemDefine.MouseSlideType.AllAroundNotFlip:
                        {
                            if (Input.GetMouseButtonDown(0))
                            {
                                BookEffectMouseDownEvent();
                                Debug.Log("GetMouseButtonDown");
                            }
                            else if (Input.GetMouseButton(0))
                            {
                                // A stroke needs a previous point: the first held frame, and any
                                // frame that moved 0.5 px or less, only set lastPos. Later frames
                                // fill the gap to the pointer with curve points from Beizier,
                                // using penultPos as the control point.
                                if (twoPoints && Vector2.Distance(Input.mousePosition, lastPos) > 0.5f)
                                {
                                    Debug.Log("GetMouseButtonKeep  11");
                                    Vector2 beginPos = Input.mousePosition;
                                    // From (100,100) to (110,100) with radius 2 this gives 5
                                    // segments, so 6 points from lastPos to the pointer, one brush
                                    // each. penultPos then becomes the sample at t 0.8, the point
                                    // just before the pointer.
                                    int segments = (int)(Vector2.Distance(lastPos, beginPos) / radius);
                                    segments = segments < 1 ? 1 : segments;
                                    Vector2[] midPoints = Beizier(penultPos, lastPos, beginPos, segments);
                                    for (int i = 0; i < midPoints.Length; i++)
                                    {
                                        InstanceBrush(VectorTransfer(midPoints[i]));
                                    }
                                    if (drawing != null)
                                        drawing(VectorTransfer(Input.mousePosition));

                                    lastPos = beginPos;
                                    penultPos = midPoints[midPoints.Length - 2];
                                }
                                else
                                {
                                    Debug.Log("GetMouseButtonKeep 222");
                                    twoPoints = true;
                                    lastPos = Input.mousePosition;
                                }
                            }
                            else if (Input.GetMouseButtonUp(0))
                            {
                                // Ends the stroke, then reads all of rdMask into a temporary
                                // Texture2D and counts pixels whose red channel is exactly 0, from
                                // index 1 on both axes. A 1920x1080 mask checks 1919 x 1079 =
                                // 2,070,601 pixels; fewer than 2000 black ones resumes the page's
                                // timelines and hides BookEffect_panel.
                                if (onEndDraw != null)
                                    onEndDraw(VectorTransfer(Input.mousePosition));

                                startDraw = false;
                                twoPoints = false;

                                RenderTexture.active = rdMask;
                                Texture2D texture = new Texture2D(rdMask.width, rdMask.height);
                                texture.ReadPixels(new Rect(0, 0, rdMask.width, rdMask.height), 0, 0);
                                texture.Apply();
                                int blackPixel = 0;
                                Debug.Log("GetMouseButtonUp");
                                for (int i = 1; i < texture.width; i++)
                                {
                                    for (int j = 1; j < texture.height; j++)
                                    {
                                        if (texture.GetPixel(i, j).r == 0)
                                        {
                                            blackPixel += 1;
                                        }
                                    }
                                }
                                Destroy(texture);
                                if (blackPixel < 2000)
                                {
                                    BookManager.GetInstance().currentPage_.ResumePausedTimeLines();
                                    BookEffect_panel.SetActive(false);
                                }
                            }
                            break;
                        }
                }
            }
        }


        private Texture2D TextureToTexture2D(Texture texture)
        {
            Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
            RenderTexture currentRT = RenderTexture.active;
            RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
            Graphics.Blit(texture, renderTexture);

            RenderTexture.active = renderTexture;
            texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture2D.Apply();

            RenderTexture.active = currentRT;
            RenderTexture.ReleaseTemporary(renderTexture);
            return texture2D;
        }

        private void BookEffectMouseDownEvent()
        {
            // Starts a stroke: the press becomes penultPos, the first control point, and the first
            // held frame supplies lastPos.
            startDraw = true;
            if (onStartDraw != null)
                onStartDraw(VectorTransfer(Input.mousePosition));
            penultPos = Input.mousePosition;

        }
        private Vector2 VectorTransfer(Vector2 point)
        {
            // Converts screen pixels to world space through Camera.main, which may be a different
            // camera from cam.
            return Camera.main.ScreenToWorldPoint(new Vector3(point.x, point.y, 0));
        }

        private void BookEffectMouseKeepEvent()
        {
         
        }
        private void OnPostRender()
        {
            // Unity calls this after this camera renders, so each brush stamped during a frame is
            // drawn once by it and then returned to the pool.
            RecycleActiveBrushes();
        }
        private void RecycleActiveBrushes()
        {
            for (int i = 0; i < activeBrushes.Count; i++)
            {
                activeBrushes[i].SetActive(false);
                brushesPool.Add(activeBrushes[i]);
            }
            activeBrushes.Clear();
        }
        public Vector2[] Beizier(Vector2 start, Vector2 mid, Vector2 end, int segments)
        {
            // A quadratic Bezier that starts at mid, is controlled by start and ends at end,
            // sampled at t = k/segments. It returns segments + 1 points: mid, the segments - 1
            // interior samples, then end. A segments of 0 asks for an array of length -1 and
            // throws, which is why the caller clamps it to at least 1.
            float ratio = 1f / segments;
            Vector2[] otherPoints = new Vector2[segments - 1];
            for (int i = 0; i < otherPoints.Length; i++)
            {
                float t = ratio * (i + 1);
                // With segments 2, the single interior point is at t 0.5: 0.25 of mid plus 0.5 of
                // start plus 0.25 of end.
                otherPoints[i] = (1 - t) * (1 - t) * mid + 2 * t * (1 - t) * start + t * t * end;
            }
            List<Vector2> points = new List<Vector2>();
            points.Add(mid);
            points.AddRange(otherPoints);
            points.Add(end);
            return points.ToArray();
        }
        //实例化画刷图形
        private void InstanceBrush(Vector2 pos)
        {
            Debug.Log("mousePosition" + Input.mousePosition);
            GameObject brush;
            // Takes the last pooled brush, or copies the brush template when the pool is empty. In
            // both cases the brush is placed at pos, scaled by radius, parented under brushGroup
            // keeping its world position, and listed as active until OnPostRender recycles it.
            if (brushesPool.Count > 0)
            {
                brush = brushesPool[brushesPool.Count - 1];
                brushesPool.RemoveAt(brushesPool.Count - 1);
            }
            else
            {
                brush = Instantiate(this.brush, pos, Quaternion.identity);
            }
            brush.transform.position = pos;
            brush.transform.localScale = Vector3.one * radius;
            brush.SetActive(true);
            brush.transform.parent = brushGroup.transform;
            activeBrushes.Add(brush);
        }
        private void BookEffectMouseUpEvent()
        {

            isBookEffectPlay = false;
            if (isDiscardOver())
            {
                time1 = 0;
                key = 0;
                keepPointDic.Clear();

            }

        }
        private bool isDiscardOver()
        {
            return false;
        }
        #region//翻页特效
        private RenderTexture effectTexture;
        private Texture2D loadInterface;
        #endregion
        /// <summary>
        /// Progress of the start panel's reveal, which Hide writes to _time.
        /// </summary>
        private float startEffectTime;
        /// <summary>
        /// Updated from MouseKeepTime at the start of each Update, before the state machine runs.
        /// </summary>
        private bool isButtonDownKeepTimeOver;

        #region 书页绘画变量
        //画刷路径
        public GameObject brush;             //画刷的对象
        private bool startDraw = false;
        #endregion
        /// <summary>
        /// Stroke state for drawing: twoPoints marks that lastPos holds a real sample, lastPos is
        /// the last point reached, and penultPos is the control point for the next curve.
        /// </summary>
        private bool twoPoints;
        private Vector2 lastPos;
        private Vector2 penultPos;

    }
}
