/*
 * Drives a book-reading scene in which pages are shown by cameras and page changes are started
 * with left and right buttons. Awake plays an opening shader effect on a start panel and allocates
 * three screen-sized render textures. Start wires the buttons, which move FlipState from isNotFlip
 * to isAutoFlipStart, and Update calls the input, state and button handlers each frame.
 * CameraTextureAndPauseTimeLines captures the current page and one neighbouring page as Texture2D
 * images and pauses the current page's timelines. Page objects and text controls come from the
 * shared BookManager singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Events;
namespace Evnero.Book
{
	public class ReadBookSceneManager : MonoBehaviour
	{
        private Dictionary<int, Vector2> keepPointDic = new Dictionary<int, Vector2>();
		/// <summary>
		/// Static, so one value is shared by every instance of this manager.
		/// </summary>
		public static bool ButtonDownIsManualFlip = true;
		Camera cam;
		bool isLeftToRight;
		Texture2D currTexture;
		Texture2D nextTexture;
		Texture2D preTexture;
		bool canLeftToRight = true;
		bool canRightToLeft = true;
		float t;


		Vector2 startPoint;
		
		int key=0;
		
		Vector2 finalPoint;//结束点
		Vector2 currPoint;
		float MouseKeepTime=0;
		/// <summary>
		/// When true, Awake returns at its first check, and InitUI activates the panels but returns
		/// before sizing cameras or wiring the buttons.
		/// </summary>
		[HideInInspector]
		public bool TestScene_ = false;
		public GameObject brushGroup;

		public Camera prePageCamera;
		public Camera nextPageCamera;
		public Camera BookEffectCamera;

		public Text currentTextControl_;
		public Text preTextControl_;
		public Text nextTextControl_;
		public PlayableDirector backGroundMusicPD_;
		public AudioTrack backGroundMusicTrack_;
		public GameObject BookFlip_panel;
		public Material BookFlip_mat;

		public GameObject BookFlipBlackGround_panel;
		public Material BookFlipBlackGround_mat;

		public GameObject BookStart_panel;
		public Material BookStart_mat;

		public GameObject BookEffect_panel;
		public Material BookEffect_mat;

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

		
		public RenderTexture rdMask;
		RenderTexture preTex;
		RenderTexture nextTex;
		RenderTexture currTex;

		public Button R_btn;
		public Button L_btn;

		// 按键是不是要翻页
		private bool isFlipWait = false;
		// 按键翻页等待时间
		private float FlipWaitTime;
		//开始页面不显示书页翻动
		bool isStart = false;
		// 是否播放翻页特效
		bool isBookEffectPlay = false;
		// 翻页状态机定义
		public FlipType FlipState;

		/// <summary>
		/// 开始翻页的事件委托
		/// </summary>
		public event FlipBookManualHandler onStartFlip;
		/// <summary>
		/// 翻页中的事件委托
		/// </summary>
		public event FlipBookManualHandler onFliping;
		/// <summary>
		/// 翻页结束时候的事件委托
		/// </summary>
		public event FlipBookManualHandler onEndFlip;

		float time2 = 0;
		bool isSucceed = false;
		float time1 = 0;

		private int brushSize	= 20;
		
		/// <summary>
		/// cam and the three render textures are assigned only here, after the test-scene check, so
		/// the camera and snapshot methods depend on this having run in full.
		/// </summary>
		public void Awake()
		{
			if (TestScene_)
			{
				return;
			}
			BookStart_panel.SetActive(true);
			// The shader is looked up by name, and _time starts at 0; HideBookStartEffectPanel
			// later sets it to 1. isStart stays true until Hide clears it.
			BookStart_mat.shader = Shader.Find("Book/BookStartEffect");
			BookStart_mat.SetFloat("_time", 0);
			isStart = true;
			StartCoroutine(HideBookStartEffectPanel());
			BookManager.GetInstance().InitTextShower(currentTextControl_, preTextControl_, nextTextControl_);
			cam = GetComponent<Camera>();
			// Sized to the screen at Awake time and not resized later, so every snapshot taken in
			// CameraTextureAndPauseTimeLines has these dimensions.
			nextTex = new RenderTexture(Screen.width ,Screen.height, 1);
			currTex = new RenderTexture(Screen.width ,Screen.height, 1);
			preTex = new RenderTexture(Screen.width ,Screen.height, 1);
		}


		public void Start()
		{
			InitUI();
		}

		/// <summary>
		/// Each frame, input is read first, then the flip state is handled, then button activity is
		/// updated, so the state handler sees this frame's input.
		/// </summary>
		public void Update()
		{
			MouseDownEvent();
			FlipStateDetector();
			BookFlipButtonActive();
		}

		/// <summary>
		/// Keeps the two page cameras and the main camera at one orthographic size, so page
		/// snapshots line up with the visible page.
		/// </summary>
		public void SetSceneOrthographicSize(float s)
		{
			prePageCamera.orthographicSize = s;
			nextPageCamera.orthographicSize = s;
			cam.orthographicSize = s;
		}

		/// <summary>
		/// 切换页之后，每帧都显示此页标示 
		/// </summary>
		/// <param name="s"> 传入的字符串</param>
		public void ChangeCurrentPageShowText(string s)
		{
			currentTextControl_.text = s;
		}

		/// <summary>
		/// Deactivates the object 0.1 seconds after the coroutine starts; ShowBookFlipEffect
		/// instead waits a single frame before activating.
		/// </summary>
		IEnumerator CloseBookFlipEffect(GameObject g)
		{
			yield return new WaitForSeconds(0.1f);
			g.SetActive(false);
		}

		IEnumerator ShowBookFlipEffect(GameObject g)
		{
			yield return null;
			g.SetActive(true);
		}

		/// <summary>
		/// 鼠标按下事件
		/// </summary>
		void MouseDownEvent()
		{
		}

		private void BookFlipButtonActive()
		{
		}

		/// <summary>
		/// Clears only the hold timer; FlipState is left as it is.
		/// </summary>
		void ResetFlipState()
		{
			MouseKeepTime = 0f;
		}


		/// <summary>
		/// Has one case for each of the seven FlipType values.
		/// </summary>
		public void FlipStateDetector()
		{
			switch (FlipState)
			{
				case FlipType.isAutoFlipStart:
					break;
				case FlipType.isAutoFlipKeep:
					break;
				case FlipType.isAutoFlipOver:
					break;
				case FlipType.isFlipManualBegin:
					break;
				case FlipType.isFlipManualKeep:
					break;
				case FlipType.isFlipManualOver:
					break;
				case FlipType.isNotFlip:
					break;
			}
		}

		/// <summary>
		/// 自动翻页开始
		/// </summary>
		public void BookFlipAutoStart()
		{
		}

		/// <summary>
		/// 自动翻页进行中
		/// </summary>
		public void BookFlipAutoKeep()
		{
		}

		/// <summary>
		/// 自动翻页结束
		/// </summary>
		public void BookFlipAutoOver()
		{
		}

		/// <summary>
		/// 用户手动翻页动作开始
		/// </summary>
		public void BookFlipManualStart()
		{
		}

		/// <summary>
		/// 用户手动翻页动作进行中
		/// </summary>
		public void BookFlipManualKeep()
		{
		}

		/// <summary>
		/// 用户手动翻页动作结束
		/// </summary>
		public void BookFlipManualOver()
		{

		}

		#region 手动翻页操作用到的函数

		public void BookFlipManualMouseDownEvent()
		{
		}

		public void BookFlipManualMouseUpEvent()
		{
		}

		public void BookFlipManualMouseKeepEvent()
		{
		}
		#endregion
		public void CanFlipBookOrNot(){}

		/// <summary>
		/// ReadPixels copies from whichever texture is RenderTexture.active, so each capture sets
		/// active just before reading. leftToRight true captures the next page and false the
		/// previous one; the return value is null when BookManager has no such page, while curr is
		/// always filled. Each call allocates new Texture2D objects, and RenderTexture.active is
		/// left pointing at the last texture read.
		/// </summary>
		public Texture2D CameraTextureAndPauseTimeLines(bool leftToRight,out Texture2D curr)
		{
			//渲染当前页
			cam.targetTexture = currTex;
			// Render draws the camera into its targetTexture immediately, rather than waiting for
			// the frame.
			cam.Render();
			RenderTexture.active = currTex;
			Texture2D c = new Texture2D(currTex.width, currTex.height);
			c.ReadPixels(new Rect(0, 0, currTex.width, currTex.height), 0, 0);
			//将图片信息刷新到图片上
			c.Apply();
			// Clearing the target sends this camera's output back to the screen.
			cam.targetTexture = null;
			Texture2D back;
			if (!leftToRight)
			{
				back = null;
				if (BookManager.GetInstance().prePage_ != null)
				{
					//渲染上一页
					prePageCamera.targetTexture = preTex;
					// The previous page is active only for the length of this render, so it stays
					// hidden in the scene.
					BookManager.GetInstance().prePage_.gameObject.SetActive(true);
					prePageCamera.Render();
					BookManager.GetInstance().prePage_.gameObject.SetActive(false);
					RenderTexture.active = preTex;
					// Sized from preTex, the render texture it reads, which keeps its Awake size.
					Texture2D temp = new Texture2D(preTex.width, preTex.height);
					temp.ReadPixels(new Rect(0, 0, preTex.width, preTex.height), 0, 0);
					temp.Apply();
					back = temp;
					prePageCamera.targetTexture = null;
				}
			}
			else
			{
				back = null;
				if (BookManager.GetInstance().nextPage_ != null)
				{
					//渲染下一页
					nextPageCamera.targetTexture = nextTex;
					BookManager.GetInstance().nextPage_.gameObject.SetActive(true);
					nextPageCamera.Render();


					BookManager.GetInstance().nextPage_.gameObject.SetActive(false);
					RenderTexture.active = nextTex;
					Texture2D temp = new Texture2D(nextTex.width, nextTex.height);
					temp.ReadPixels(new Rect(0, 0, nextTex.width, nextTex.height), 0, 0);
					temp.Apply();
					back = temp;
					nextPageCamera.targetTexture = null;
				}
			}


			//暂停当前页的timeline

			BookManager.GetInstance().currentPage_.PauseAllPlayingTimeLines();

			curr = c;
			return back;
		}

		/// <summary>
		/// A copy is spawned only when the particle's stop action is Destroy, so each copy removes
		/// itself once it finishes. It is placed at the mouse position through Camera.main, with z
		/// set to 0.
		/// </summary>
		public void ShowParticalEffect()
		{
			if (BookManager.GetInstance().currentPage_.touchParticle_!=null)
			{
				if (BookManager.GetInstance().currentPage_.touchParticle_.main.stopAction == ParticleSystemStopAction.Destroy)
				{
					ParticleSystem pe = Instantiate(BookManager.GetInstance().currentPage_.touchParticle_);
					Vector3 mp= Camera.main.ScreenToWorldPoint(Input.mousePosition);
					mp.z= 0;
					pe.transform.position = mp;
				}
			}
		}

		/// <summary>
		/// Returns without doing anything when the clip, the director or its asset is null, or when
		/// the asset is not a TimelineAsset.
		/// </summary>
		public void CreateBackGroundMusicTrack(AudioClip ac, DirectorWrapMode mode)
		{
			//需要判断backGroundMusicPD_是否有TimelineAsset
			if (ac != null&& backGroundMusicPD_!=null && backGroundMusicPD_.playableAsset!=null)
			{
				//设置backGroundMusicPD_的拉伸模式
				backGroundMusicPD_.extrapolationMode = mode;
				TimelineAsset m_ta = backGroundMusicPD_.playableAsset as TimelineAsset;
				if (m_ta!=null)
				{
					// Deletes from the last index down, so removing a track does not shift the
					// ones still to be visited. With three tracks, the indices deleted are 2, 1
					// and then 0.
					for (int i = m_ta.rootTrackCount - 1; i >= 0; i--)
					{
						m_ta.DeleteTrack(m_ta.GetRootTrack(i));
					}

					// Leaves one track holding one clip, then restarts the director.
					AudioTrack t = m_ta.CreateTrack<AudioTrack>(null, "BackGroundMusicTrack");
					t.CreateClip(ac);
					backGroundMusicPD_.Play();
				}
			}
		}

		/// <summary>
		/// In the scene named WorkScene, nothing is set up.
		/// </summary>
		private void InitUI()
		{
			if (SceneManager.GetActiveScene().name == "WorkScene")
			{
				return;
			}
			btnL_panel.SetActive(true);
			btnR_panel.SetActive(true);
			prebtnL_panel.SetActive(true);
			nextbtnR_panel.SetActive(true);
			BookEffect_panel.SetActive(true);
			if (TestScene_)
			{
				return;
			}

			nextPageCamera.orthographicSize = cam.orthographicSize;
			prePageCamera.orthographicSize = cam.orthographicSize;
			
			// Clicks are ignored unless FlipState is isNotFlip, so a click during a flip is
			// dropped. L_btn sets isLeftToRight true, which makes CameraTextureAndPauseTimeLines
			// capture the next page.
			L_btn.onClick.AddListener(()=>{
				if (FlipState != FlipType.isNotFlip)
				{
					return;
				}
				
				FlipState = FlipType.isAutoFlipStart;
				isLeftToRight = true;
				isFlipWait = true;
				
			});
			
			// Mirrors L_btn, but sets isLeftToRight false, so the previous page is captured.
			R_btn.onClick.AddListener( ()=>{
				if (FlipState != FlipType.isNotFlip)
				{
					return;
				}
				FlipState = FlipType.isAutoFlipStart;
				isLeftToRight = false;
				isFlipWait = true;
			
			});
			BookFlip_panel.SetActive(false);
			BookFlipBlackGround_panel.SetActive(false);
			// Activated earlier in this method, and hidden again here in the non-test path.
			BookEffect_panel.SetActive(false);
			// The buttons react only once FlipState is isNotFlip, so whatever value it held
			// before, both buttons are ready after this line.
			FlipState = FlipType.isNotFlip;
		
		}
		/// <summary>
		/// Polls once a second until BookManager has a current page, starting a new coroutine for
		/// each retry. When a page exists, it pauses that page's timelines, copies _y into _a, sets
		/// _time to 1, and hands off to Hide.
		/// </summary>
		IEnumerator HideBookStartEffectPanel()
		{
			yield return new WaitForSeconds(1.0f);
			if (BookManager.GetInstance().currentPage_ == null)
			{
				BookStart_mat.SetFloat("_time",0);
				StartCoroutine(HideBookStartEffectPanel());
			}
			else
			{
				BookManager.GetInstance().currentPage_.PauseAllPlayingTimeLines();
				float tempY = BookStart_mat.GetFloat("_y");
				BookStart_mat.SetFloat("_a",tempY);
				BookStart_mat.SetFloat("_time",1.0f);
				StartCoroutine(Hide());
			}	
		}

		/// <summary>
		/// Runs 0.9 seconds later, so the start panel closes at least 1.9 seconds after Awake. It
		/// then resumes the paused timelines and clears isStart.
		/// </summary>
		IEnumerator Hide()
		{
			yield return new WaitForSeconds(0.9f);
			BookManager.GetInstance().currentPage_.ResumePausedTimeLines();
			isStart = false;
			BookStart_panel.SetActive(false);
		}

		/// <summary>
		/// Takes no arguments and returns nothing; it is the type of the three flip events.
		/// </summary>
		public delegate void FlipBookManualHandler();

		/// <summary>
		/// Values run from 0 to 6; isNotFlip is the idle state that the buttons require.
		/// </summary>
		public enum FlipType
		{
			isAutoFlipStart = 0,
			isAutoFlipKeep = 1,
			isAutoFlipOver = 2,
			isFlipManualBegin = 3,
			isFlipManualKeep = 4,
			isFlipManualOver = 5,
			isNotFlip = 6,
		}
    }
}
