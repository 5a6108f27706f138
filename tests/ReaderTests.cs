/*
 * Tests the picture-book catalogue, the download shortcut, scene loading and the reader. The
 * reader tests cover the three-page window BookManager keeps, flips by arrow and by drag, rubbing,
 * interactive timelines and the time-machine track. Scenes and prefabs are built by hand from
 * GameObjects, with their serialised fields set as the scene file sets them. ReadBookScene builds
 * the reader once and leaves it loaded, so each test first moves it to the state it needs. Several
 * tests compare Texture2D.LiveCount before and after repeated flips, so a snapshot that is never
 * released shows up as growth.
 */
using System.Linq;
using BookData;
using Evnero.Book;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

// The picture-book catalogue and the reader's own rules, on the engine stand-in.
public class ReaderTests
{
    /// <summary>
    /// Creates a named object; with no parent given, SetParent(null) leaves it at the root.
    /// </summary>
    static GameObject Node(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Node(name, parent).AddComponent<T>();

    /// <summary>
    /// Runs n engine frames; loads, flips and input advance only as frames are stepped.
    /// </summary>
    static void Frames(int n)
    {
        for (var i = 0; i < n; i++) EngineLoop.Step();
    }

    // The pointer pressed, held a frame, then moved by dx a frame at a time.
    static void PressAndMove(float x, float y, float dx, int moves)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        // The button goes down, then two frames pass, so the press is registered as held before
        // the pointer moves.
        Input.SetMouseButton(0, true);
        Frames(2);
        for (var i = 1; i <= moves; i++)
        {
            // Position after move i: with x 1700 and dx -96, this gives 1604, 1508 and so on,
            // ending at 932 after eight moves.
            Input.mousePosition = new Vector3(x + dx * i, y, 0);
            EngineLoop.Step();
        }
    }

    // The book as the main scene's Init loads the catalogue: its key set as in the Inspector.
    internal static BookStorage Catalogued(string id)
    {
        TestEnv.Init();
        // Adds an Init only while the book is missing, so repeated calls do not load the catalogue
        // again.
        if (BookHolder.getInstance()._GetBook(id) == null)
            Node("Init").AddComponent<Init>().bookStorageRef_ = new AssetReference("BookStorage");
        // The catalogue loads asynchronously, so the book appears only after some frames.
        Assert.True(TestEnv.Wait(() => BookHolder.getInstance()._GetBook(id) != null));
        return BookHolder.getInstance()._GetBook(id);
    }

    [Fact]
    public void InitLoadsTheCatalogueAndBookHolderFindsTheServiceBooks()
    {
        // Clearing the data makes the catalogue load afresh, so the four books asserted below come
        // from Init.
        BookHolder.getInstance()._Data = null;
        Assert.Equal("小猫钓鱼", Catalogued("pb01").bookName_);
        Assert.Equal(new[] { "pb01", "pb02", "pb03", "pb04" }, BookHolder.getInstance()._Data.Select(b => b.bookId_));
        // An id outside the catalogue gives null.
        Assert.Null(BookHolder.getInstance()._GetBook("pb09"));
    }

    [Fact]
    public void ABookShortcutShowsTheDownloadSizeDownloadsWithProgressThenReads()
    {
        var pb03 = Catalogued("pb03");

        // Builds a shortcut with all its parts wired, then hands it pb03's data.
        UI_BookShortcut Shortcut()
        {
            var s = Add<UI_BookShortcut>("BookShortcut");
            s.bookThumbnail_ = Add<Image>("Thumbnail", s.transform);
            s.bookName_ = Add<Text>("Name", s.transform);
            s.progressBar_ = Add<Slider>("Progress", s.transform);
            s.readButton_ = Add<Button>("Read", s.transform);
            s.buttonText_ = Add<Text>("Label", s.readButton_.transform);
            s.InitWithBookStorageData(pb03);
            return s;
        }

        var shortcut = Shortcut();
        Assert.Equal("丑小鸭", shortcut.bookName_.text);
        // The label stays empty until the download-size query finishes.
        Assert.True(TestEnv.Wait(() => shortcut.buttonText_.text != ""));
        // The label is the download prefix followed by a positive byte count with no leading zero
        // and "B", such as 12345B.
        Assert.Matches(@"^下载:[1-9]\d*B$", shortcut.buttonText_.text);
        Assert.NotNull(shortcut.bookThumbnail_.sprite);

        // A download that fails leaves the book to download again.
        Application.internetReachability = NetworkReachability.NotReachable;
        shortcut.readButton_.onClick.Invoke();
        // The progress bar hides when the attempt ends, whether or not it succeeded.
        var ended = TestEnv.Wait(() => !shortcut.progressBar_.gameObject.activeSelf);
        // Reachability is restored before asserting, so a failed assertion does not leave the
        // network off for later tests.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(ended);
        Assert.Matches(@"^下载:[1-9]\d*B$", shortcut.buttonText_.text);

        shortcut.readButton_.onClick.Invoke();
        // The bar shows as soon as the button is clicked, before any frame runs.
        Assert.True(shortcut.progressBar_.gameObject.activeSelf);
        Assert.True(TestEnv.Wait(() => shortcut.buttonText_.text == "阅读"));
        Assert.False(shortcut.progressBar_.gameObject.activeSelf);

        // Downloaded: nothing is left to fetch, and a new shortcut offers reading at once.
        var size = Addressables.GetDownloadSizeAsync(pb03.bookAssetRef_);
        // None means the size query is still running.
        Assert.True(TestEnv.Wait(() => size.Status != AsyncOperationStatus.None));
        Assert.Equal(AsyncOperationStatus.Succeeded, size.Status);
        // A book that is fully downloaded has nothing left to fetch, so the size is 0.
        Assert.Equal(0, size.Result);
        var again = Shortcut();
        Assert.True(TestEnv.Wait(() => again.buttonText_.text == "阅读"));

        // An unknown key fails rather than reporting a size of zero.
        var unknown = Addressables.GetDownloadSizeAsync("no_such_book");
        Assert.True(TestEnv.Wait(() => unknown.Status != AsyncOperationStatus.None));
        Assert.Equal(AsyncOperationStatus.Failed, unknown.Status);

        // Reading opens the reader in place of the list; its return button comes back.
        Assert.True(Returns(again.readButton_.onClick.Invoke));
        ReadThenReturn();
    }

    // The reader, loaded in single mode, becomes the only scene; returning loads the start scene.
    static void ReadThenReturn()
    {
        // Scene loading is asynchronous, so the test waits on the active scene's name.
        Assert.True(TestEnv.Wait(() => SceneManager.GetActiveScene().name == "ReadBookScene"));
        Assert.Equal(1, SceneManager.sceneCount);
        new GameObject("Return").AddComponent<UI_ReturnMainMenu>().ReturnMainMenu();
        Assert.True(TestEnv.Wait(() => SceneManager.GetActiveScene().name == "Main"));
    }

    // Whether the work returns, as a frame's must; when it freezes it is aborted.
    static bool Returns(System.Action work)
    {
        // Runs the work on its own thread and waits at most three seconds for it.
        var thread = new System.Threading.Thread(() => work());
        thread.Start();
        if (thread.Join(3000)) return true;
        thread.Abort();
        return false;
    }

    [Fact]
    public void TheLoadPanelLoadsTheReaderShowingItsProgress()
    {
        TestEnv.Init();
        var root = Node("LoadSceneUI");
        // Kept inactive while the fields are assigned, so the manager's startup code finds them
        // all set once it is activated.
        root.SetActive(false);
        var ui = root.AddComponent<LoadSceneUIManager>();
        ui.btn = Add<Button>("Load", root.transform);
        ui.txt = Add<Text>("Percent", root.transform);
        ui.panel = Node("Panel", root.transform);
        root.SetActive(true);
        // One frame lets the manager start up with its button enabled.
        Frames(1);
        Assert.True(ui.btn.enabled);

        // The click arrives within a frame, as input does.
        EngineLoop.Post(ui.btn.onClick.Invoke);
        // Stepping runs the posted click inside the frame, and that frame must finish within the
        // time limit.
        Assert.True(Returns(EngineLoop.Step));
        Assert.True(TestEnv.Wait(() => ui.panel.activeSelf));
        // The percent label reads 100 once the load completes, and the button is usable again.
        Assert.Equal("100", ui.txt.text);
        Assert.True(ui.btn.enabled);
        ReadThenReturn();
        Object.Destroy(root);
    }

    /// <summary>
    /// A timeline holding one TimeMachine clip of the given length; the pages' interactive objects
    /// play these.
    /// </summary>
    static TimelineAsset Timeline(double seconds)
    {
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        timeline.CreateTrack<TimeMachineTrack>(null, "Track").CreateClip<TimeMachineClip>().duration = seconds;
        return timeline;
    }

    // ReadBookScene as the scene file has it: the main camera with its SceneGateKeeper, the
    // page cameras, the page and menu canvases, the effect panels and the event system; and
    // pb01's five page prefabs, each a Page with two captions and an InteractiveObject with
    // three timelines. Opened once; it stays loaded for the other tests.
    static class ReadBookScene
    {
        /// <summary>
        /// The gatekeeper built by the first Open; once set, Open returns it without building
        /// anything.
        /// </summary>
        static SceneGateKeeper keeper;

        public static SceneGateKeeper Open()
        {
            if (keeper != null) return keeper;
            // BookManager opens the book named by this reference, so it is set before the main
            // camera is activated.
            BookManager.GetInstance().currentReadBookAR_ = Catalogued("pb01").bookAssetRef_;
            // All five pages share the same three 0.3-second timelines.
            var timelines = new[] { Timeline(0.3), Timeline(0.3), Timeline(0.3) };
            for (var i = 1; i <= 5; i++)
            {
                var prefab = Node("pb01_page" + i);
                var director = prefab.AddComponent<PlayableDirector>();
                var page = prefab.AddComponent<Page>();
                page.texts_ = new[] { "page " + i + " caption 1", "page " + i + " caption 2" };
                page.allPlayableDirector_ = new[] { director };
                // A 4 by 4 collider around the page's origin gives taps and drags a hit area on
                // the interactive object.
                prefab.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
                var interactive = prefab.AddComponent<InteractiveObject>();
                interactive.interactiveType_ = InteractiveObject.InteractiveType.MulitTimeLine;
                interactive.timeLineAssets_ = timelines;
                // The director starts on the timeline at index 1, as the tap test checks.
                interactive.defaultTimelineIndex_ = 1;
                // Registered under its address so that BookManager can instantiate the page by
                // key.
                Addressables.Register("pb01_page" + i, prefab);
            }

            var main = Node("Main Camera");
            // Inactive while wiring; the SetActive(true) further down lets the gatekeeper start
            // with every field set.
            main.SetActive(false);
            main.tag = "MainCamera";
            main.transform.position = new Vector3(0, 0, -10);
            main.AddComponent<Camera>().orthographicSize = 5.4f;
            var k = main.AddComponent<SceneGateKeeper>();
            // The neighbour-page cameras sit at x -20 and 20, where the previous and next pages
            // are placed.
            k.prePageCamera = Add<Camera>("PrePageCamera");
            k.prePageCamera.transform.position = new Vector3(-20, 0, -10);
            k.nextPageCamera = Add<Camera>("NextPageCamera");
            k.nextPageCamera.transform.position = new Vector3(20, 0, -10);

            var menu = Node("MenuCanvas").transform;
            k.btnL_panel = Node("LeftArrow", menu);
            k.L_btn = Add<Image>("btnL", k.btnL_panel.transform).gameObject.AddComponent<Button>();
            k.btnR_panel = Node("RightArrow", menu);
            k.R_btn = Add<Image>("btnR", k.btnR_panel.transform).gameObject.AddComponent<Button>();
            Add<Image>("quit_btn", menu);

            var current = Node("CurrentPageUI").transform;
            Add<Image>("BG", current);
            k.currentTextControl_ = Add<Text>("Text", current);
            k._currbtnL = Add<Image>("btnL", current);
            k._currbtnR = Add<Image>("btnR", current);

            var pre = Node("PrePageUI").transform;
            Add<Image>("BG", pre);
            k.preTextControl_ = Add<Text>("Text", pre);
            k.prebtnL_panel = Node("LeftArrow", pre);
            k._prebtnL = Add<Image>("btnL", k.prebtnL_panel.transform);
            k._prebtnR = Add<Image>("btnR", pre);
            k._prebtnQuit = Add<Image>("quit_btn", pre);

            var next = Node("NextPageUI").transform;
            Add<Image>("BG", next);
            k.nextTextControl_ = Add<Text>("Text", next);
            k._nextbtnL = Add<Image>("btnL", next);
            k.nextbtnR_panel = Node("RightArrow", next);
            k._nextbtnR = Add<Image>("btnR", k.nextbtnR_panel.transform);
            k._nextbtnQuit = Add<Image>("quit_btn", next);

            k.BookStart_panel = Node("BookStart");
            k.BookStart_mat = new Material(Shader.Find("Book/BookStartEffect"));
            k.BookFlip_panel = Node("BookFlip");
            k.BookFlip_mat = new Material(Shader.Find("Book/BookFlip"));
            k.BookFlipBlackGround_panel = Node("BookFlipBlackGround");
            k.BookFlipBlackGround_mat = new Material(Shader.Find("Book/BookFlipBlackGround"));
            k.BookEffect_panel = Node("BookEffect");
            Add<EventSystem>("EventSystem");

            main.SetActive(true);
            var bm = BookManager.GetInstance();
            // The reader is ready once the current and next pages have loaded and the start effect
            // panel has closed.
            Assert.True(TestEnv.Wait(() => bm.currentPage_ != null && bm.nextPage_ != null && !k.BookStart_panel.activeSelf));
            return keeper = k;
        }

        // Opened, off the last page, and idle with its arrows enabled.
        public static SceneGateKeeper ReadyToTurnForward()
        {
            var k = Open();
            var bm = BookManager.GetInstance();
            // When on the last page, steps back until there is a next page to turn to; three
            // frames let each page load finish.
            while (bm.currentReadPageIndex_ >= bm.bookPageCount_ - 1)
            {
                bm.ShowPrePage();
                Frames(3);
            }
            // A not-flipping state and an enabled right arrow mean no flip is in progress.
            Assert.True(TestEnv.Wait(() => k.FlipState == SceneGateKeeper.FlipType.isNotFlip && k.R_btn.enabled));
            return k;
        }
    }

    [Fact]
    public void BookManagerKeepsAThreePageWindowMovingForwardAndBack()
    {
        var keeper = ReadBookScene.Open();
        var bm = BookManager.GetInstance();
        // Goes back to the first page, whatever state earlier tests left.
        while (bm.currentReadPageIndex_ > 0)
        {
            bm.ShowPrePage();
            Frames(3);
        }
        // At index 0 there is no previous page.
        Assert.Null(bm.prePage_);
        Assert.Equal(5, bm.bookPageCount_);
        var first = bm.currentPage_;
        var second = bm.nextPage_;
        Assert.Equal("pb01_page1(Clone)", first.gameObject.name);
        // At index 0, ShowPrePage changes nothing: the index and the current page stay the same.
        bm.ShowPrePage();
        Assert.Equal(0, bm.currentReadPageIndex_);
        Assert.Same(first, bm.currentPage_);

        bm.ShowNextPage();
        Frames(3);
        Assert.Equal(1, bm.currentReadPageIndex_);
        Assert.Same(first, bm.prePage_);
        Assert.Same(second, bm.currentPage_);
        Assert.Equal("pb01_page3(Clone)", bm.nextPage_.gameObject.name);
        // Only the current page is active; its hidden neighbours sit at x -20 and 20, under the
        // page cameras.
        Assert.Equal(new[] { true, false, false }, new[] { bm.currentPage_, bm.prePage_, bm.nextPage_ }.Select(p => p.gameObject.activeSelf));
        Assert.Equal(new[] { 0f, -20f, 20f }, new[] { bm.currentPage_, bm.prePage_, bm.nextPage_ }.Select(p => p.transform.position.x));
        Assert.Equal(new[] { "page 2 caption 1", "page 1 caption 1", "page 3 caption 1" },
            new[] { keeper.currentTextControl_, keeper.preTextControl_, keeper.nextTextControl_ }.Select(t => t.text));

        // A second turn, either way, before the new neighbour page has loaded is not taken.
        bm.ShowNextPage();
        bm.ShowNextPage();
        bm.ShowPrePage();
        Frames(3);
        // The first page was destroyed when it left the window; Unity's == reports a destroyed
        // object as null, which a plain null check would miss.
        Assert.True(first == null);
        // Of the three calls, only the first turn was taken, so the index is 2 rather than 3 or 1.
        Assert.Equal(2, bm.currentReadPageIndex_);
        Assert.Equal(new[] { "pb01_page2(Clone)", "pb01_page3(Clone)", "pb01_page4(Clone)" }, new[] { bm.prePage_, bm.currentPage_, bm.nextPage_ }.Select(p => p.gameObject.name));
        Assert.True(bm.currentPage_.gameObject.activeSelf);
        while (bm.currentReadPageIndex_ < 4)
        {
            bm.ShowNextPage();
            Frames(3);
        }
        // On the last page, at index 4, there is no next page, and a further turn leaves the index
        // at 4.
        Assert.Null(bm.nextPage_);
        var last = bm.currentPage_;
        bm.ShowNextPage();
        Assert.Equal(4, bm.currentReadPageIndex_);

        bm.ShowPrePage();
        Frames(3);
        Assert.Equal(3, bm.currentReadPageIndex_);
        // Going back keeps the old last page as the next page, reusing it rather than loading it
        // again.
        Assert.Same(last, bm.nextPage_);
        Assert.Equal("pb01_page4(Clone)", bm.currentPage_.gameObject.name);
        Assert.Equal("pb01_page3(Clone)", bm.prePage_.gameObject.name);
        Assert.Equal(new[] { true, false, false }, new[] { bm.currentPage_, bm.prePage_, bm.nextPage_ }.Select(p => p.gameObject.activeSelf));
        Assert.Equal("page 4 caption 1", keeper.currentTextControl_.text);
    }

    [Fact]
    public void TheRightArrowFlipEndsOnTheNextPage()
    {
        var keeper = ReadBookScene.ReadyToTurnForward();
        var bm = BookManager.GetInstance();
        var from = bm.currentReadPageIndex_;
        var next = bm.nextPage_;

        keeper.R_btn.onClick.Invoke();
        Assert.True(TestEnv.Wait(() => bm.currentReadPageIndex_ == from + 1 && keeper.FlipState == SceneGateKeeper.FlipType.isNotFlip));
        Assert.Same(next, bm.currentPage_);
        Assert.True(next.gameObject.activeSelf);
        Assert.Equal(next.texts_[0], keeper.currentTextControl_.text);
        // The flip material's time ends above 0.9, at the end of the curl.
        Assert.True(keeper.BookFlip_mat.GetFloat("time") > 0.9f);

        // Each flip's page snapshots replace the last ones.
        void Flip(Button arrow, int to)
        {
            Assert.True(TestEnv.Wait(() => keeper.FlipState == SceneGateKeeper.FlipType.isNotFlip && arrow.enabled));
            arrow.onClick.Invoke();
            Assert.True(TestEnv.Wait(() => bm.currentReadPageIndex_ == to && keeper.FlipState == SceneGateKeeper.FlipType.isNotFlip));
        }
        Flip(keeper.L_btn, from);
        // Counted after one full round trip, so textures made on the first flip already exist; two
        // more flips must not add to the count.
        var live = Texture2D.LiveCount;
        Flip(keeper.R_btn, from + 1);
        Flip(keeper.L_btn, from);
        Assert.Equal(live, Texture2D.LiveCount);
    }

    [Fact]
    public void ADragOnThePageCurlsItUnderThePointerAndTurnsItOnRelease()
    {
        var keeper = ReadBookScene.ReadyToTurnForward();
        var bm = BookManager.GetInstance();
        EngineLoop.Run(1);
        var from = bm.currentReadPageIndex_;
        var next = bm.nextPage_;

        // Pressed beside the page's interactive object, then dragged leftwards over 40% of the screen.
        PressAndMove(1700, 540, -96, 8);
        Frames(2);
        Assert.Equal(SceneGateKeeper.FlipType.isFlipKeep, keeper.FlipState);
        Assert.True(keeper.BookFlip_panel.activeSelf);
        // The curl follows the pointer: (1700 - 932) / 1920 is 0.4, minus 0.1 gives 0.3, checked
        // to three decimal places.
        Assert.Equal((1700 - 932) / 1920f - 0.1f, keeper.BookFlip_mat.GetFloat("time"), 3);

        Input.SetMouseButton(0, false);
        Assert.True(TestEnv.Wait(() => bm.currentReadPageIndex_ == from + 1 && keeper.FlipState == SceneGateKeeper.FlipType.isNotFlip));
        Assert.Same(next, bm.currentPage_);
    }

    [Fact]
    public void RubbingToRevealLeavesNoCopyOfTheMaskBehind()
    {
        var keeper = ReadBookScene.Open();
        var page = BookManager.GetInstance().currentPage_;
        // With drag-flipping off, the drag rubs the mask instead of turning the page.
        page.flipBookType = SystemDefine.FlipBookType.OnlyBtnFlipBook;
        page.mouseSlideType = SystemDefine.MouseSlideType.AllAroundNotFlip;
        keeper.rdMask = new RenderTexture(40, 40, 0);
        keeper.brush = Node("Brush");
        keeper.brushGroup = Node("Brushes");

        void Rub()
        {
            PressAndMove(1700, 300, -40, 3);
            Input.SetMouseButton(0, false);
            Frames(1);
        }
        Rub();
        // Counted after the first rub, so anything made once already exists; the next two rubs
        // must leave the count unchanged.
        var live = Texture2D.LiveCount;
        Rub();
        Rub();
        Assert.Equal(live, Texture2D.LiveCount);
        // The page's settings are put back because the scene stays loaded for the other tests.
        page.flipBookType = SystemDefine.FlipBookType.BtnAndSlide;
        page.mouseSlideType = SystemDefine.MouseSlideType.LeftAndRightFlip;
    }

    // The flip test scene's page list: three page prefabs, its cameras, arrows and flip panel.
    [Fact]
    public void ThePageListTurnsBothWaysWithoutKeepingItsSnapshots()
    {
        TestEnv.Init();
        var root = Node("PageList");
        // Kept inactive while the list's fields are assigned, so its startup code finds them all
        // set.
        root.SetActive(false);
        var list = root.AddComponent<FlipPageTest.ChangePageList>();
        list.pages = new GameObject[3];
        for (var i = 0; i < 3; i++)
        {
            list.pages[i] = Node("flip_page" + (i + 1), root.transform);
            list.pages[i].SetActive(false);
            list.pages[i].AddComponent<Page>().allPlayableDirector_ = new PlayableDirector[0];
        }
        list.img = Enumerable.Range(0, 12).Select(i => Add<Image>("Image" + i, root.transform)).ToArray();
        list.preCamera = Add<Camera>("PreCamera", root.transform);
        list.currCamera = Add<Camera>("CurrCamera", root.transform);
        list.nextCamera = Add<Camera>("NextCamera", root.transform);
        list.btn_L = Add<Button>("BtnL", root.transform);
        list.btn_R = Add<Button>("BtnR", root.transform);
        list.btnL_panel = Node("LeftPanel", root.transform);
        list.btnR_panel = Node("RightPanel", root.transform);
        list.BookFlip_panel = Node("BookFlip", root.transform);
        list.BookFlip_mat = new Material(Shader.Find("Book/BookFlip"));
        root.SetActive(true);
        // Taken before any turn; each turn must end at this count, so any snapshots made for the
        // flip are released.
        var live = Texture2D.LiveCount;

        void Turn(Button arrow, string to)
        {
            arrow.onClick.Invoke();
            // A turn is complete when the current page is the clone of the target prefab and the
            // flip panel has closed.
            Assert.True(TestEnv.Wait(() => list.currPageControl.gameObject.name == to && !list.BookFlip_panel.activeSelf));
            Assert.Equal(live, Texture2D.LiveCount);
        }
        Turn(list.btn_R, "flip_page2(Clone)");
        Turn(list.btn_L, "flip_page1(Clone)");
        Object.Destroy(root);
    }

    [Fact]
    public void TappingAnInteractiveObjectCyclesItsTimelinesOncePlayed()
    {
        ReadBookScene.Open();
        var page = BookManager.GetInstance().currentPage_;
        var interactive = page.GetComponent<InteractiveObject>();
        // The director is assigned asynchronously, so the test waits for it.
        Assert.True(TestEnv.Wait(() => interactive.GetPlayableDirector() != null));
        var director = interactive.GetPlayableDirector();
        var timelines = interactive.timeLineAssets_;
        Assert.Same(timelines[1], director.playableAsset);

        void Tap()
        {
            // Taps at the screen centre, over the current page's collider as the main camera sees
            // it.
            Input.mousePosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
        }

        Tap();
        // The first tap plays the current timeline without switching to another.
        Assert.Same(timelines[1], director.playableAsset);
        Assert.Equal(PlayState.Playing, director.state);
        Tap();
        Assert.Same(timelines[1], director.playableAsset);
        // A tap while the timeline is still playing neither switches it nor lets it finish.
        Assert.True(director.time < director.duration);

        Assert.True(TestEnv.Wait(() => director.time >= director.duration));
        Tap();
        // Once a timeline has finished, a tap moves to the next one: 1 goes to 2, and 2 wraps
        // round to 0.
        Assert.Same(timelines[2], director.playableAsset);
        Assert.True(TestEnv.Wait(() => director.time >= director.duration));
        Tap();
        Assert.Same(timelines[0], director.playableAsset);
    }

    [Fact]
    public void ADirectorBindsItsCameraTracksToTheBrainItGivesTheOnlyCamera()
    {
        TestEnv.Init();
        var others = Camera.allCameras;
        // Turns off every existing camera, so the new one is the only enabled camera when
        // PlayableDirectorExtend runs.
        foreach (var c in others) c.enabled = false;
        var camera = Add<Camera>("Camera");
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        var shots = timeline.CreateTrack<Cinemachine.CinemachineTrack>(null, "Shots");
        var director = Add<PlayableDirector>("Director");
        director.playableAsset = timeline;
        director.gameObject.AddComponent<PlayableDirectorExtend>();
        // One frame lets PlayableDirectorExtend give the camera a brain and bind the track to it.
        Frames(1);
        var brain = camera.GetComponent<Cinemachine.CinemachineBrain>();
        // The other cameras are turned back on before asserting, so a failure does not leave them
        // off for later tests.
        foreach (var c in others) c.enabled = true;
        Object.Destroy(camera.gameObject);
        Object.Destroy(director.gameObject);

        Assert.NotNull(brain);
        Assert.Same(brain, director.GetGenericBinding(shots));
    }

    [Fact]
    public void TimeMachineClipsJumpToTheirMarkerOrTime()
    {
        TestEnv.Init();
        var director = Node("TimeMachine").AddComponent<PlayableDirector>();
        var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        var track = timeline.CreateTrack<TimeMachineTrack>(null, "TimeMachine");
        // Switched off for the editor only: while playing, the clips still jump.
        track.excuteInEditorMode = false;

        TimelineClip Clip(double start, TimeMachineBehaviour.TimeMachineAction action, string label, float time = 0)
        {
            var clip = track.CreateClip<TimeMachineClip>();
            clip.start = start;
            var asset = (TimeMachineClip)clip.asset;
            asset.action = action;
            asset.markerLabel = label;
            asset.markerToJumpTo = label;
            asset.timeToJumpTo = time;
            return clip;
        }

        // Builds a marker at 1 labelled loop, a jump to that marker at 3, a jump to time 0.5 at 5,
        // and a clip at 6 that jumps to 6.5.
        var marker = Clip(1, TimeMachineBehaviour.TimeMachineAction.Marker, "loop");
        var toMarker = Clip(3, TimeMachineBehaviour.TimeMachineAction.JumpToMarker, "loop");
        var toTime = Clip(5, TimeMachineBehaviour.TimeMachineAction.JumpToTime, null, 0.5f);
        Clip(6, TimeMachineBehaviour.TimeMachineAction.JumpToTime, null, 6.5f);
        director.playableAsset = timeline;

        double At(double time)
        {
            director.time = time;
            director.Evaluate();
            return director.time;
        }

        // A time outside every jump clip is kept as it is.
        Assert.Equal(1.5, At(1.5));
        Assert.Equal(2.5, At(2.5));
        // At 3.2 playback enters the jump-to-marker clip and lands on the marker's start at 1.
        Assert.Equal(1, At(3.2));
        Assert.Equal(0.5, At(5.1), 3);
        // A clip jumps once each time playback enters it: again when the loop comes round, but
        // not again while playing on from a time inside its own span.
        Assert.Equal(1, At(3.5));
        // Entering the clip at 6 jumps to 6.5; 6.7 is then still inside that clip, so no second
        // jump happens.
        Assert.Equal(6.5, At(6.1));
        Assert.Equal(6.7, At(6.7), 3);
        // The display names show a bullet for the marker, a return arrow and the label for the
        // jump to a marker, and the target time for the jump to a time.
        Assert.Equal(new[] { "● loop", "↩\uFE0E  loop", "↩ 0.5" }, new[] { marker, toMarker, toTime }.Select(c => c.displayName));
    }
}
