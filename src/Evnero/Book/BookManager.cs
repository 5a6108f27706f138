/*
 * Keeps a three-page window of a book loaded through Addressables: the current page, the page
 * before it and the page after it. InitWhenReadBookSceneLoad stores the scene keeper and the two
 * side positions, then loads the book. Handle_Completed copies the book's UI settings, runs InitUI
 * when a canvas is missing, and calls ShowPage to instantiate the first page and the one after it.
 * ShowNextPage and ShowPrePage rotate the three Page references, destroy the page that leaves the
 * window and asynchronously instantiate the new neighbour. InitTextShower must have run before any
 * page text is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

// 说明：所有和书本相关的脚本


namespace Evnero.Book
{
    /// <summary>
    /// Reached through Singleton&lt;BookManager&gt;, for example by Page via GetInstance. Its
    /// fields hold both the page window state and the UI styling copied from the loaded BookAsset.
    /// </summary>
    public class BookManager : Singleton<BookManager>
    {
        //当前阅读的书本的路径
        public string currentReadBookARPath_;
        //当前阅读的书本的资源引用
        public AssetReference currentReadBookAR_;
        //当前阅读页面的index
        public int currentReadPageIndex_;
        //书本总页码
        public int bookPageCount_;
        //当前阅读页面
        public Page currentPage_;
        //之前阅读页面
        public Page prePage_;
        /// <summary>
        /// Page after the current one. It is null while it is still loading and when the current
        /// page is the last, and that null is what the guards in ShowNextPage and ShowPrePage
        /// check.
        /// </summary>
        public Page nextPage_;
        //////  UI部分
        public AssetReferenceSprite db ;
        public AssetReferenceSprite btnL;
        public AssetReferenceSprite btnR;
        public AssetReferenceSprite btnLhighlight ;
        public AssetReferenceSprite btnRhighlight;
        public Color fontColor;
        public int fontSize;

        /// <summary>
        /// These sizes and offsets are copied from the BookAsset in Handle_Completed and applied to
        /// the canvases and buttons in InitUI.
        /// </summary>
        public float spriteHeigth;
        public float txtHeigth;
        public float btnSize;
        public float txtPosY;
        public float btnPosY;


        /// <summary>
        /// Found by name in InitUI. If any of the four is null when a book finishes loading, InitUI
        /// runs again.
        /// </summary>
        public GameObject currUICanvas;
        public GameObject preUICanvas;
        public GameObject nextUICanvas;
        public GameObject menuUICanvas;

        //菜单
        public AssetReferenceSprite quitBtnTex ; 


        //两个页面的fake位置(地图坐标)
        //前一个页面的transform
        Transform prePageTransform_;
        //后一个页面的transform
        Transform nextPageTransform_;
        //前一个页面的位置地图坐标(用本对象pos进行初始化)
        Vector3 prePagePosition_;
        //下一个页面的位置地图坐标(用本对象pos进行初始化)
        Vector3 nextPagePosition_;
        //当前页面的位置地图坐标(0,0,0)
        Vector3 currentPagePosition_;

        //场景将管理类，当进入不同场景之后应该置空或重新赋值
        public SceneGateKeeper sceneGateKeeper_;
        //工厂场景管理类
        WorkSceneGateKeeper workSceneGateKeeper_;
        //当前阅读页面的text控件
        Text currentTextControl_;
        //之前阅读页面的text控件
        Text preTextControl_;
        //下一个阅读页面的text控件
        Text nextTextControl_;
        //当前阅读的模板文件
        BookAsset currentReadBook_;
        //当前文案索引
        int currentShowTextIndex_;
        //当前页面文案数量
        int currentShowTextCount_;

        /// <summary>
        /// Found by child name in InitUI: "BG" under the current canvas, and "btnL", "btnR" and
        /// "quit_btn" under the menu canvas.
        /// </summary>
        public Image currUITex;
        public Image _btnL;
        public Image _btnR;
        public Image _btnQuit;


        public Texture2D loadInterface = Texture2D.blackTexture;



        //设置摄像机视野大小
        public void SetSceneOrthographicSize(float s)
        {
            // Unity's bool conversion on the object skips the call when no scene keeper is set or
            // the one set has been destroyed.
            if (sceneGateKeeper_)
                sceneGateKeeper_.SetSceneOrthographicSize(s);
        }
        //当第一次进入书本场景开始时需要调用该方法
        public void InitWhenReadBookSceneLoad(SceneGateKeeper s , Transform pT , Transform nT,Material m,GameObject panel)
        {

            // Without a book reference nothing is stored or loaded, so the previous scene keeper
            // and positions stay in place.
            if (currentReadBookAR_ == null)
            {
                Debug.LogErrorFormat("没有设置 BookAsset AssetRefence!");
                return;
            }
            sceneGateKeeper_ = s;
            currentPagePosition_ = Vector3.zero;
            prePageTransform_ = pT;
            // z is zeroed so the side pages sit in the same depth plane as the current page at the
            // origin.
            prePagePosition_ = prePageTransform_.position;
            prePagePosition_.z = 0;
            nextPageTransform_ = nT;
            nextPagePosition_ = nextPageTransform_.position;
            nextPagePosition_.z = 0;
            // Every entry into the reading scene restarts at the first page.
            currentReadPageIndex_ = 0;
            // The load is asynchronous. Everything that needs the book (page count, music, UI, the
            // first pages) happens in Handle_Completed.
            Addressables.LoadAssetAsync<BookAsset>(currentReadBookAR_).Completed += Handle_Completed;
        }

        //当第一次进入工厂场景之后需要调用该方法
        public void InitWhenWorkSceneLoad(WorkSceneGateKeeper workSceneGateKeeper)
        {
            workSceneGateKeeper_ = workSceneGateKeeper;
        }

        //当第一次进入阅读页面时，需要调用该方法！初始化三个文本显示的UI对象
        public void InitTextShower(Text c, Text p, Text n)
        {
            currentTextControl_ = c;
            preTextControl_ = p;
            nextTextControl_ = n;
        }

        void Dw_Completed(AsyncOperationHandle<long> obj)
        {

        }

        /// <summary>
        /// Runs when the book asset finishes loading. On failure nothing is set up and no page
        /// appears.
        /// </summary>
        void Handle_Completed(AsyncOperationHandle<BookAsset> obj)
        {
            if (obj.Status == AsyncOperationStatus.Succeeded)
            {
                //加载背景音乐
                currentReadBook_ = obj.Result;
                // This count drives the bounds checks in ShowNextPage and ShowPrePage.
                bookPageCount_ = currentReadBook_.pages.Length;

                sceneGateKeeper_.CreateBackGroundMusicTrack(currentReadBook_.backgroundMusic_, currentReadBook_.backgroundMusicWrapMode_);


                //加载页面数据

                db = obj.Result.sprite;
                btnL = obj.Result.btnL;
                btnLhighlight = obj.Result.btnLhigtliht;
                btnR = obj.Result.btnR;
                btnRhighlight = obj.Result.btnRhigtliht;
                fontColor = obj.Result.fontColor;
                fontSize = obj.Result.fontSize;

                spriteHeigth = obj.Result.spriteHeight;
                btnSize = obj.Result.btnSize;
                txtHeigth = obj.Result.txtHeigth;
                // txtPosY is read from Pos.x and btnPosY from Pos.y of the asset.
                txtPosY = obj.Result.Pos.x;
                btnPosY = obj.Result.Pos.y;
                //菜单
                if (quitBtnTex == null)
                {
                    // The asset's quit sprite is used only when none was assigned beforehand.
                    quitBtnTex = obj.Result.quitBtnTex;
                }
                //开始阅读后的UI显示部分  就是Page 底部的部分，射线图，翻页按钮
                if (currUICanvas == null || preUICanvas == null || nextUICanvas == null || menuUICanvas == null)
                {
                    // The UI lookup and styling run only when a canvas reference is missing. An
                    // example is the first book, or a reload that destroyed the old objects, which
                    // Unity then compares as null.
                    InitUI();
                }

                // Instantiates the page at currentReadPageIndex_ (0 here) and the page after it.
                ShowPage();
            }
        }


        /// <summary>
        /// Moves the window one page forward. The page two back is destroyed, the current page
        /// becomes the previous one, the next page becomes current, and page index+2 is loaded as
        /// the new next page.
        /// </summary>
        public void ShowNextPage()
        {
            // Does nothing on the last page, for example at index 4 of a 5-page book, nor while a
            // neighbour page is still loading.
            if (currentReadPageIndex_ >= bookPageCount_-1 || nextPage_ == null || (currentReadPageIndex_ > 0 && prePage_ == null))
            {
                // prePage_ is required only from index 1 on, since index 0 has no earlier page.
                // For example, at index 2 of a 5-page book with prePage_ still loading, the call
                // is ignored.
                return;
            }
            //如果上上次的页面没有销毁的话，对上次的上次的页面进行销毁
            if (prePage_ != null)
            {
                // Destroying the page two back keeps at most three page objects alive.
                GameObject.Destroy(prePage_.gameObject);
            }
            //隐藏当前页面
            prePage_ = currentPage_;
            // Rewinding to time 0 and evaluating puts the page in its starting pose, so returning
            // to it later starts from the beginning. The pause then records which directors are
            // playing.
            prePage_.ResetAllTimelines();
            prePage_.EvaluateAllTimelines();
            prePage_.PauseAllPlayingTimeLines();
            // Deactivation happens one frame later through HidePage, not in this call.
            StartCoroutine(HidePage(prePage_));

            // The fake previous-page text shows the page's first line.
            if (prePage_.texts_!= null)
            {
                //显示之前的页面文本
                preTextControl_.text = prePage_.texts_[0];
            }

            //进行页面切换
            currentPage_ = nextPage_;
            // Empty until the page after it has loaded.
            nextPage_ = null;

            //恢复当前页面的currentShowTextIndex为0
            currentShowTextIndex_ = 0;
            //重新计算当前页面有多少条文案
            currentShowTextCount_ = currentPage_.texts_.Length;


            if (currentPage_.texts_ != null)
            {
                //显示当前页面的文本
                currentTextControl_.text = currentPage_.texts_[currentShowTextIndex_];
            }


            // Resumes only the timelines that were recorded as playing when this page was paused
            // as the next page.
            currentPage_.ResumePausedTimeLines();
            //显示当前页面
            currentPage_.gameObject.SetActive(true);


            // The new current page moves to the origin and the old one to the previous-page slot.
            currentPage_.transform.position = currentPagePosition_;
            prePage_.transform.position = prePagePosition_;
            //设置下一个页面
            if (currentReadPageIndex_ + 2 < currentReadBook_.pages.Length)
            {
                // Example: moving from index 1 to 2 loads pages[3]. It is created at x=1000 and
                // moved to nextPagePosition_ when the load completes, and nextPage_ stays null
                // until then, so both page-turn methods refuse.
                currentReadBook_.pages[currentReadPageIndex_ + 2].InstantiateAsync(new Vector3(1000, 0, 0), Quaternion.identity).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    // A failed load leaves nextPage_ null, which blocks further forward turns.
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        //先计算并设置页面对象的位置，应该是在第三页之后开始计算后一个页面的位置
                        nextPage_ = obj.Result.GetComponent<Page>();
                        nextPage_.transform.position = nextPagePosition_;
                        if (nextPage_.texts_ != null)
                        {
                            //显示之后的页面文本
                            nextTextControl_.text = nextPage_.texts_[0];
                        }
                        //下一页页面先进行播放停止，不然上面的timeline播放怎么做都会变成暂停，想了几个小时不知道怎么才不让他们变成暂停。。。
                        //但是一开始有这个代码时会看到下一页页面的底部部分  所以设置 canvas 不能射线检测解决该问题！
                        nextPage_.PauseAllPlayingTimeLines();
                        // Kept inactive until ShowNextPage makes it current.
                        nextPage_.gameObject.SetActive(false);

                        //时间线的对象没有放在canvas里面
                        if (nextPage_.texts_ != null)
                        {
                            //显示之后的页面文本
                            nextTextControl_.text = nextPage_.texts_[0];
                        }
                    }
                };
            }
            else
            {
                // Reached when the turn lands on the last page. For example, with 5 pages at index
                // 3, 3+2=5 is out of range.
                nextPage_ = null;//最后一页 防止上一页的页面再显示
            }


            //跳页
            currentReadPageIndex_++;
        }

        /// <summary>
        /// Mirror of ShowNextPage. It moves the window one page back, destroys the old next page
        /// and loads index-2 as the new previous page, while page swiping on the scene keeper is
        /// switched off.
        /// </summary>
        public void ShowPrePage()
        {
            //Page 1 不能返回上一页; nor while a neighbour page is still loading.
            if (currentReadPageIndex_ == 0 || prePage_ == null || (currentReadPageIndex_ < bookPageCount_ - 1 && nextPage_ == null))
            {
                // On the last page nextPage_ is null by design, so the next-page check applies
                // only before it. For example, at index 4 of 5 a null nextPage_ does not block.
                return;
            }
            if (nextPage_ != null)
            {
                // Frees the old next page before the current page takes its slot.
                GameObject.Destroy(nextPage_.gameObject);
                nextPage_ = null;
            }
            // Both swipe directions stay off until the new previous page has loaded. Only the load
            // callback below turns them back on.
            sceneGateKeeper_.canLeftToRight = false;
            sceneGateKeeper_.canRightToLeft = false;

            //隐藏当前页面
            nextPage_ = currentPage_;
            // Same rewind, evaluate and pause as in ShowNextPage, so this page starts over if it
            // becomes current again.
            nextPage_.ResetAllTimelines();
            nextPage_.EvaluateAllTimelines();
            nextPage_.PauseAllPlayingTimeLines();
            StartCoroutine(HidePage(nextPage_));

            if (nextPage_.texts_ != null)
            {
                //显示之前的页面文本
                nextTextControl_.text = nextPage_.texts_[0];
            }

            //进行页面切换
            currentPage_ = prePage_;
            // Empty until the page before it has loaded.
            prePage_ = null;

            //恢复当前页面的currentShowTextIndex为0
            currentShowTextIndex_ = 0;
            //重新计算当前页面有多少条文案
            currentShowTextCount_ = currentPage_.texts_.Length;
            if (currentPage_.texts_ != null)
            {
                //显示当前页面的文本
                currentTextControl_.text = currentPage_.texts_[currentShowTextIndex_];
            }
            currentPage_.ResumePausedTimeLines();
            //显示当前页面
            currentPage_.gameObject.SetActive(true);


            currentPage_.transform.position = currentPagePosition_;
            // The old current page moves to the next-page slot on the right.
            nextPage_.transform.position = nextPagePosition_;
            //设置下一个页面
            if (currentReadPageIndex_ - 2 >= 0)
            {
                // Example: moving back from index 3 to 2 loads pages[1].
                currentReadBook_.pages[currentReadPageIndex_ - 2].InstantiateAsync(new Vector3(1000, 0, 0), Quaternion.identity).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        prePage_ = obj.Result.GetComponent<Page>();
                        prePage_.transform.position = prePagePosition_;
                        if (prePage_.texts_ != null)
                        {
                            //显示之前的页面文本
                            preTextControl_.text = prePage_.texts_[0];
                        }
                        //下一页页面先进行播放停止，不然上面的timeline播放怎么做都会变成暂停，想了几个小时不知道怎么才不让他们变成暂停。。。
                        //但是一开始有这个代码时会看到下一页页面的底部部分  所以设置 canvas 不能射线检测解决该问题！
                        prePage_.PauseAllPlayingTimeLines();
                        prePage_.gameObject.SetActive(false);
                        // Swiping comes back only after a successful load.
                        sceneGateKeeper_.canLeftToRight = true;
                        sceneGateKeeper_.canRightToLeft = true;
                        //时间线的对象没有放在canvas里面
                        if (prePage_.texts_ != null)
                        {
                            //显示之后的页面文本
                            preTextControl_.text = prePage_.texts_[0];
                        }
                    }

                };
            }
            else
            {
                // Reached when moving from index 1 back to index 0, where 1-2 is negative and no
                // earlier page exists.
                prePage_ = null; //最后一页 左甩防止原先的页面再出现
            }
            //跳页
            currentReadPageIndex_--;
        }

        //以下Page无插值处理的原因：从场景一进入书本时刚开始没必要进行插值处理

        public void ShowPage()
        {
            //当前页
            currentReadBook_.pages[currentReadPageIndex_].InstantiateAsync(new Vector3(1000, 0, 0), Quaternion.identity).Completed += (AsyncOperationHandle<GameObject> obj) =>
            {
                // This instantiation and the next-page one start together, and the order in which
                // they complete is not fixed.
                currentPage_ = obj.Result.GetComponent<Page>();

                //恢复当前页面的currentShowTextIndex为0
                currentShowTextIndex_ = 0;
                //重新计算当前页面有多少条文案
                currentShowTextCount_ = currentPage_.texts_.Length;
                if (currentPage_.texts_ != null)
                {
                    //显示当前页面的文本
                    currentTextControl_.text = currentPage_.texts_[currentShowTextIndex_];

                }

                currentPage_.transform.position = currentPagePosition_;
                //暂停播放，因为这个类中会将暂停的时间线重新播放
                currentPage_.PauseAllPlayingTimeLines();
            };

            //下一页
            if (currentReadPageIndex_ + 1 < currentReadBook_.pages.Length)
            {
                // Runs only when a page follows the current index. A one-page book leaves
                // nextPage_ null.
                currentReadBook_.pages[currentReadPageIndex_ + 1].InstantiateAsync(new Vector3(1000, 0, 0), Quaternion.identity).Completed += (AsyncOperationHandle<GameObject> obj) =>
                {
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        //先计算并设置页面对象的位置，应该是在第三页之后开始计算后一个页面的位置
                        nextPage_ = obj.Result.GetComponent<Page>();
                        nextPage_.transform.position = nextPagePosition_;
                        if (nextPage_.texts_ != null)
                        {
                            //显示之后的页面文本
                            nextTextControl_.text = nextPage_.texts_[0];
                        }
                        //下一页页面先进行播放停止，不然上面的timeline播放怎么做都会变成暂停，想了几个小时不知道怎么才不让他们变成暂停。。。
                        //但是一开始有这个代码时会看到下一页页面的底部部分  所以设置 canvas 不能射线检测解决该问题！
                        nextPage_.PauseAllPlayingTimeLines();
                        nextPage_.gameObject.SetActive(false);
                    }
                };
            }
        }

        /// <summary>
        /// Coroutine that deactivates a page one frame after the call, after the new current page
        /// was activated in the same frame.
        /// </summary>
        IEnumerator HidePage(Page p)
        {
            yield return null;

            p.gameObject.SetActive(false);
        }


        //在第index 页改变当前的显示的文本 (但显示文本必须是第几个)
        public void ChangeShowTextIndex(int index, Page page)
        {
            // In the reading scene, the text goes to sceneGateKeeper_ only when page is the
            // current page. Otherwise the work scene keeper shows text from the given page.
            // Indexes out of range are ignored; for example, index 2 on a page with two texts
            // shows nothing.
            if (sceneGateKeeper_ != null)
            {
                if (index >= 0 && index < currentPage_.texts_.Length
                            && currentPage_ == page)
                {
                    //改变显示文本
                    sceneGateKeeper_.ChangeCurrentPageShowText(currentPage_.texts_[index]);

                }
            }
            else if (workSceneGateKeeper_ != null)
            {
                // There is no current-page check here, so any page can change the work scene text.
                if (index >= 0 && index < page.texts_.Length  )
                {
                    //改变显示文本
                    workSceneGateKeeper_.ChangeCurrentPageShowText(page.texts_[index]);
                }
            }
        }

        //寻找canvas
        public void InitUI()
        {
            //首先需要获得canvas节点
            currUICanvas = GameObject.Find("CurrentPageUI");
            nextUICanvas =GameObject.Find("NextPageUI");
            preUICanvas =GameObject.Find("PrePageUI");
            menuUICanvas = GameObject.Find("MenuCanvas");
            // Makes the four button panels on the scene keeper visible before their images are
            // styled.
            sceneGateKeeper_.btnL_panel.SetActive(true);
            sceneGateKeeper_.btnR_panel.SetActive(true);
            sceneGateKeeper_.prebtnL_panel.SetActive(true);
            sceneGateKeeper_.nextbtnR_panel.SetActive(true);


            //获得对应的UI控件
            Image[] currBG = currUICanvas.GetComponentsInChildren<Image>();
            // If several children are named "BG", the last one found is kept. The name loop below
            // behaves the same way.
            for (int i = 0; i < currBG.Length; i++)
            {
                if (currBG[i].name == "BG")
                {
                    currUITex = currBG[i];
                }
            }
            // The previous and next canvases use their first Image child as background.
            Image preUITex = preUICanvas.GetComponentInChildren<Image>();
            Image nextUITex = nextUICanvas.GetComponentInChildren<Image>();




            Image[] ImageGroup = menuUICanvas.GetComponentsInChildren<Image>();

            for (int i = 0; i < ImageGroup.Length; i++)
            {
                if (ImageGroup[i].name == "btnR")
                {
                    _btnR = ImageGroup[i];
                }
                if (ImageGroup[i].name == "btnL")
                {
                    _btnL = ImageGroup[i];
                }
                if (ImageGroup[i].name == "quit_btn")
                {
                    _btnQuit = ImageGroup[i];
                }
            }
            // Each sprite loads asynchronously and is applied in its callback. A failed load
            // leaves the images unchanged.
            quitBtnTex.LoadAssetAsync().Completed += (s) =>
            {
                if (s.Status == AsyncOperationStatus.Succeeded)
                {
                    sceneGateKeeper_._nextbtnQuit.sprite = s.Result;
                    sceneGateKeeper_._prebtnQuit.sprite = s.Result;
                    _btnQuit.sprite = s.Result;
                }
            };
            db.LoadAssetAsync<Sprite>().Completed += (s) =>
            {
                if (s.Status == AsyncOperationStatus.Succeeded)
                {
                    currUITex.sprite = s.Result;
                    preUITex.sprite = s.Result;
                    nextUITex.sprite = s.Result;
                    // Only the height is set; the width keeps its current anchored value.
                    currUITex.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,spriteHeigth);
                    preUITex.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, spriteHeigth);
                    nextUITex.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, spriteHeigth);
                }

            };
            btnL.LoadAssetAsync<Sprite>().Completed += (s) =>
            {
                if (s.Status == AsyncOperationStatus.Succeeded)
                {
                    _btnL.sprite = s.Result;
                    sceneGateKeeper_._nextbtnL.sprite = s.Result;
                    sceneGateKeeper_._prebtnL.sprite = s.Result;
                    sceneGateKeeper_._currbtnL.sprite = s.Result;
                }
            };
            btnR.LoadAssetAsync<Sprite>().Completed += (s) =>
            {
                if (s.Status == AsyncOperationStatus.Succeeded)
                {
                    _btnR.sprite = s.Result;
                    sceneGateKeeper_._prebtnR.sprite = s.Result;
                    sceneGateKeeper_._nextbtnR.sprite = s.Result;
                    sceneGateKeeper_._currbtnR.sprite = s.Result;

                }
            };




            //过渡时给上下fake的!获取fake的文本组件
            Text currentTextControl = currUICanvas.GetComponentInChildren<Text>();
            // These local Text lookups style the three canvases. They are separate from the
            // controls passed to InitTextShower.
            currentTextControl.color = fontColor;
            Text preTextControl = preUICanvas.GetComponentInChildren<Text>();
            preTextControl.color = fontColor;
            Text nextTextControl = nextUICanvas.GetComponentInChildren<Text>();
            nextTextControl.color = fontColor;

            currentTextControl.fontSize = fontSize;
            preTextControl.fontSize = fontSize;
            nextTextControl.fontSize = fontSize;


            currentTextControl.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, txtHeigth);
            preTextControl.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, txtHeigth);
            nextTextControl.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, txtHeigth);

            // Only y moves; x keeps its current anchored position.
            currentTextControl.rectTransform.anchoredPosition = new Vector2(currentTextControl.rectTransform.anchoredPosition.x, txtPosY);
            nextTextControl.rectTransform.anchoredPosition = new Vector2(nextTextControl.rectTransform.anchoredPosition.x, txtPosY);
            preTextControl.rectTransform.anchoredPosition = new Vector2(preTextControl.rectTransform.anchoredPosition.x, txtPosY);

            // Buttons are made square: btnSize is applied to both the width and the height of all
            // six page buttons.
            sceneGateKeeper_._nextbtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._nextbtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._prebtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._prebtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._currbtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._currbtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, btnSize);
            sceneGateKeeper_._nextbtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
            sceneGateKeeper_._nextbtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
            sceneGateKeeper_._prebtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
            sceneGateKeeper_._prebtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
            sceneGateKeeper_._currbtnL.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
            sceneGateKeeper_._currbtnR.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, btnSize);
        }



    }
}
