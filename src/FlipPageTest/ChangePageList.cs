/*
 * Shows a book one page at a time and animates page turns. It keeps three page instances: the
 * previous one at x -20, the current one at the origin and the next one at x 20, with only the
 * current one active. A button click renders the neighbouring page and the current page through
 * cameras into screen-sized Texture2Ds, pauses the current page's timelines and shows a panel
 * whose BookFlip material blends the two images by a time value. Update advances that value each
 * frame; when it passes its end, the three instances are rebuilt around the new index and the
 * snapshots are destroyed.
 */
using Evnero.Book;
using UnityEngine;
using UnityEngine.UI;

namespace FlipPageTest
{
    public class ChangePageList : MonoBehaviour
    {
        /// <summary>
        /// Page prefabs, indexed by currPageIndex; per the header, a 16-page book uses 17 entries,
        /// with entries 0 and 1 both holding the first page. InitUI reads entry 1, so at least two
        /// entries are needed.
        /// </summary>
        [Header("书页列表    若有16页，则输入17，0和1放第一页，2放第二页")]
        [CustomLabel("书页存放")]
        public GameObject[] pages;
        [CustomLabel("文字底板图片")]
        public Sprite db_Sprite;
        [CustomLabel("左按钮图片")]
        public Sprite btnL_Sprite;
        [CustomLabel("右按钮图片")]
        public Sprite btnR_Sprite;
        [CustomLabel("退出按钮图片")]
        public Sprite quit_Sprite;
        [Space(20)]
        [Header("下列属性一般不需要修改，若发现有得为空，跟我说下")]
        [CustomLabel("前一页的摄像机")]
        public Camera preCamera;
        [CustomLabel("当前页面的摄像机")]
        public Camera currCamera;
        [CustomLabel("下一页的摄像机")]
        public Camera nextCamera;
        [CustomLabel("左边的按钮")]
        public Button btn_L;
        [CustomLabel("右边的按钮")]
        public Button btn_R;
        [CustomLabel("前一页UI画布")]
        public GameObject preUICanvas;
        [CustomLabel("当前页UI画布")]
        public GameObject currUICanvas;
        [CustomLabel("下一页UI画布")]
        public GameObject nextUICanvas;
        [CustomLabel("主UI界面")]
        public GameObject mainUICanvas;
        /// <summary>
        /// InitUI fills all twelve slots: 0-2 get the text backing, 3-5 the right button, 6-8 the
        /// left button and 9-11 the quit button, so every slot must be assigned.
        /// </summary>
        public Image[] img = new Image[12];
        public GameObject btnL_panel;
        public GameObject btnR_panel;
        public RenderTexture preTex;
        public RenderTexture nextTex;
        public RenderTexture currTex;
        public GameObject BookFlip_panel;
        public Material BookFlip_mat;

        private GameObject prePage;
        private GameObject currPage;
        private GameObject nextPage;
        /// <summary>
        /// Live scene instances of the current, next and previous prefabs; each is destroyed and
        /// re-created whenever the index moves.
        /// </summary>
        private GameObject currg;
        private GameObject nextg;
        private GameObject preg;
        private int currPageIndex = 0;
        bool isFilpBookOver = true;
        bool isFlipBook = false;
        bool isLeftToRight = false;
        public Page currPageControl;
        private void Awake()
        {
            InitUI();
        }
        private void Update()
        {
            // Hides the left button panel on the first index and the right one on the last, which
            // keeps button-driven turns inside the array.
            if (currPageIndex == 0)
            {
                btnL_panel.SetActive(false);
            }
            else
            {
                btnL_panel.SetActive(true);
            }
            if (currPageIndex == pages.Length-1)
            {
                btnR_panel.SetActive(false);
            }
            else
            {
                btnR_panel.SetActive(true);
            }
            // Runs every frame but returns at once unless a flip is in progress.
            BookFlipEffect(isLeftToRight);
        }

        public void InitUI()
        {
            img[0].sprite = db_Sprite;
            img[1].sprite = db_Sprite;
            img[2].sprite = db_Sprite;
            img[3].sprite = btnR_Sprite;
            img[4].sprite = btnR_Sprite;
            img[5].sprite = btnR_Sprite;
            img[6].sprite = btnL_Sprite;
            img[7].sprite = btnL_Sprite;
            img[8].sprite = btnL_Sprite;
            img[9].sprite = quit_Sprite;
            img[10].sprite = quit_Sprite;
            img[11].sprite = quit_Sprite;
            currPage = pages[currPageIndex];
            nextPage = pages[currPageIndex + 1];
            btn_L.onClick.AddListener(BookFlipEffectLeftToRight);
            btn_R.onClick.AddListener(BookFlipEffectRightToLeft);
            currg = Instantiate(currPage );
            currg.SetActive(true);
            currg.transform.position = Vector3.zero;
            nextg = Instantiate(nextPage);
            nextg.SetActive(false );
            nextg.transform.position = new Vector3(20, 0, 0);
            // Index 0 has no earlier page, so the previous slot holds a copy of the current page
            // and the left snapshot still has something to render.
            preg = Instantiate(currPage );
            preg.SetActive(false);
            preg.transform.position = new Vector3(-20, 0, 0);
            // The Page component whose timelines are paused during a flip; it is refreshed each
            // time currg is replaced.
            currPageControl = currg.GetComponent<Page>();
            BookFlip_panel.SetActive(false);

        }
        public void ShowNextPage()
        {

            currPageIndex++;
           
            Destroy(preg);
            prePage = pages[currPageIndex-1];
            preg = Instantiate(prePage);
            preg.transform.position = new Vector3(-20, 0, 0);
            preg.SetActive(false);
            Destroy(currg);
            currPage = pages[currPageIndex];
            currg = Instantiate(currPage);
            currg.transform.position = Vector3.zero;
            currg.SetActive(true);
            // The last index has no next prefab, so the next slot gets another copy of the current
            // page; with 17 entries this happens when the index reaches 16.
            if (currPageIndex == pages.Length-1)
            {
                Destroy(nextg);
                nextPage = null;
                nextg = Instantiate(currPage);
                nextg.transform.position = new Vector3(20, 0, 0);
                nextg.SetActive(false);
            }
            else
            {
                Destroy(nextg);
                nextPage = pages[currPageIndex + 1];
                nextg = Instantiate(nextPage);
                nextg.transform.position = new Vector3(20, 0, 0);
                nextg.SetActive(false);
            }
          
            currPageControl = currg.GetComponent<Page>();
        }

        public void ShowPrePage()
        {
            currPageIndex--;
            Destroy(currg);
            currPage = pages[currPageIndex];
            currg = Instantiate(currPage);
            currg.transform.position = Vector3.zero;
            currg.SetActive(true);
            // Mirrors the last-page case: at index 0 the previous slot copies the current page.
            if (currPageIndex == 0)
            {
                Destroy(preg);
                prePage = null;
                preg = Instantiate(currPage);
                preg.transform.position = new Vector3(-20, 0, 0);
                preg.SetActive(false);
            }
            else
            {
                Destroy(preg);
                prePage = pages[currPageIndex - 1];
                preg = Instantiate(prePage);
                preg.transform.position = new Vector3(-20, 0, 0);
                preg.SetActive(false);
            }
            Destroy(nextg);
            // The index was just lowered from at most the last one, so index + 1 is still in
            // range.
            nextPage = pages[currPageIndex + 1];
            nextg = Instantiate(nextPage);
            nextg.transform.position = new Vector3(20, 0, 0);
            nextg.SetActive(false);
            currPageControl = currg.GetComponent<Page>();
        }

        public void BookFlipEffectLeftToRight()
        {
            if (isFlipBook)
            {
                return;
            }
            // Takes whatever render texture preCamera already targets, whereas the right-to-left
            // path first assigns nextTex to nextCamera.
            preTex = preCamera.targetTexture;
            // The neighbour instance is active only for this one render, so it never shows on
            // screen.
            preg.gameObject.SetActive(true);
            preCamera.Render();
            preg.gameObject.SetActive(false);
            // ReadPixels copies from RenderTexture.active, so the target must be made active
            // first; the rect covers the full screen size, and Apply uploads the pixels.
            RenderTexture.active = preTex;
            Texture2D preTex2D = new Texture2D(Screen.width, Screen.height);
            preTex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            preTex2D.Apply();
            currCamera.targetTexture = currTex;
            currCamera.Render();
            RenderTexture.active = currTex;
            Texture2D currTex2D = new Texture2D(Screen.width, Screen.height);
            currTex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            currTex2D.Apply();
            // Clearing the target sends currCamera back to drawing the screen.
            currCamera.targetTexture = null;
            // The timelines stay paused for the whole animation and are resumed in BookFlipEffect
            // just before the current instance is replaced.
            currPageControl.PauseAllPlayingTimeLines();
            BookFlip_panel.SetActive(true);
            BookFlip_mat.shader = Shader.Find("Book/BookFlip");
            // Going back, the previous page is the source and the current page the target;
            // BookFlipEffectRightToLeft uses the current page as source and the next page as
            // target.
            BookFlip_mat.SetTexture("sourceTex", preTex2D);
            BookFlip_mat.SetTexture("targetTex", currTex2D);
            isFlipBook = true;
           isFilpBookOver = false;
            isLeftToRight = true;
        }
        public void BookFlipEffectRightToLeft()
        {
            if (isFlipBook)
            {
                return;
            }
            nextCamera.targetTexture = nextTex;
            nextg.gameObject.SetActive(true);
            nextCamera.Render();
            nextg.gameObject.SetActive(false);
            RenderTexture.active = nextTex;
            Texture2D nextTex2D = new Texture2D(Screen.width, Screen.height);
            nextTex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            nextTex2D.Apply();
            currCamera.targetTexture = currTex;
            currCamera.Render();
            RenderTexture.active = currTex;
            Texture2D currTex2D = new Texture2D(Screen.width, Screen.height);
            currTex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            currTex2D.Apply();
            currCamera.targetTexture = null;
            currPageControl.PauseAllPlayingTimeLines();
            BookFlip_panel.SetActive(true);
            BookFlip_mat.shader = Shader.Find("Book/BookFlip");
            BookFlip_mat.SetTexture("targetTex", nextTex2D);
            BookFlip_mat.SetTexture("sourceTex", currTex2D);
            isFlipBook = true;
            isFilpBookOver = false;
            isLeftToRight = false;
        }
        /// <summary>
        /// Signed seconds elapsed in the running flip; reset to zero when a flip ends.
        /// </summary>
        float t = 0;
        public void BookFlipEffect(bool lToR)
        {
            if (!isFlipBook || isFilpBookOver)
            {
                return;
            }
            if (lToR)
            {
                // Time runs down from 1 and the flip ends below -0.1, so it takes 1.1 seconds,
                // about 66 frames at 60 fps.
                t -= Time.deltaTime;
                BookFlip_mat.SetFloat("time",1+t );
                if (BookFlip_mat.GetFloat("time") < -0.1f)
                {
                    // Resume runs on the old page's Page before ShowPrePage destroys that instance
                    // and points currPageControl at the new one.
                    currPageControl.ResumePausedTimeLines();
                    ShowPrePage();
                    BookFlip_panel.SetActive(false);
                    // Destroys the two Texture2D snapshots made for this flip, so turns do not
                    // leave them allocated.
                    Destroy(BookFlip_mat.GetTexture("sourceTex"));
                    Destroy(BookFlip_mat.GetTexture("targetTex"));
                    isFlipBook = false;
                    isFilpBookOver = true;
                    t = 0;
                }
            }
            else
            {
                t += Time.deltaTime;
                // Forward turns run the other way: time starts at -0.1 and the flip ends once it
                // exceeds 1, again after 1.1 seconds.
                BookFlip_mat.SetFloat("time", -0.1f+t);
                if (BookFlip_mat.GetFloat("time") > 1f)
                {
                    currPageControl.ResumePausedTimeLines();
                    ShowNextPage();
                    BookFlip_panel.SetActive(false);
                    Destroy(BookFlip_mat.GetTexture("sourceTex"));
                    Destroy(BookFlip_mat.GetTexture("targetTex"));
                    isFlipBook = false;
                    isFilpBookOver = true;
                    t = 0;
                    
                }
            }
        }

        public void BookFlipSlideEffect()
        {
            
        }
    }
}
