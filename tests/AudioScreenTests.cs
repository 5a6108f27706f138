/*
 * Each test opens a page through Screen, waits for texts and bracketed icon names among what is
 * shown, taps them, and checks the result in the shared AudioPlayer and the SqliteHelper database.
 * The constructor sets up the pay SDK and returns the player to stopped in cycle mode, and Dispose
 * stops it again, because the singletons carry state from test to test. Tests that change the
 * network reachability or the Wi-Fi-only download preference restore both in finally blocks.
 * Downloads are awaited with Downloaded before a test ends. Private members are read by reflection
 * where the screens keep their state hidden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AudioManager;
using AudioPage;
using Bean;
using Common;
using Data;
using DL;
using Pay;
using Search;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.engine;
using UnityEngine;
using Xunit;
using Device = com.unity.android.helper.Device;
using Timer = System.Timers.Timer;

// The listening screens (listen page, albums, player screen, floating button, search), acted on
// through the text screen against the content-service stand-in.
public class AudioScreenTests : IDisposable
{
    static AudioPlayer Player => AudioPlayer.getInstance();
    static SqliteHelper Db => SqliteHelper.GetInstance();

    public AudioScreenTests()
    {
        TestEnv.Init();
        PayTool.GetInstance()._initSDK();
        // Stopped and put in cycle mode here, because the singleton keeps whatever an earlier test
        // left.
        Player.stop();
        while (Player.getPlayerMode() != AudioPlayer.PLAYER_MODE_CYCLE) Player.updatePlayerMode();
    }

    public void Dispose() => Player.stop();

    /// <summary>
    /// A new album object on each read: a01, with price "0".
    /// </summary>
    static Album Bedtime => new Album("a01", "小兔子的晚安故事", price: "0");

    // The download finishes before the test ends: the app's database helper shares one command
    // between the download thread and the screens, so downloads must not run into the next test.
    static void Downloaded(string id) =>
        Assert.True(TestEnv.Wait(() => Db.GetDLStatus(id) == Status.STATUS_FINISHED, 20), id + " did not finish downloading");

    // Whether each floating button's cover is turning (the buttons are the item event's listeners).
    static bool[] CoversTurning() =>
        ((Delegate)typeof(AudioPlayer).GetField("OnPlayingItemChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Player))
        .GetInvocationList().Select(d => d.Target).OfType<_StateAudioFloatBtn>()
        .Select(b => ((AnimationController)typeof(_StateAudioFloatBtn).GetField("_controller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b)).isAnimating)
        .ToArray();

    [Fact]
    public void TheListenPageShowsEachCategoryAsATabWithItsAlbumsAndOpensOne()
    {
        // The first tab is open at the start: 月亮船 is one of its albums, and 小熊找朋友 belongs to 童话森林.
        Screen.Page(new AudioList());
        Screen.WaitFor("小兔子的晚安故事");
        Screen.Number("童话森林");
        Screen.Number("成语故事");
        Assert.Contains("月亮船", Screen.Shown);
        Assert.DoesNotContain("小熊找朋友", Screen.Shown);

        Screen.Tap("童话森林");
        Screen.WaitFor("小熊找朋友");
        // An album on the 童话森林 tab carries the VIP tag icon.
        Assert.Contains("[ic_vip_tag]", Screen.Shown);
        Assert.DoesNotContain("月亮船", Screen.Shown);
        Screen.Tap("小熊找朋友");
        Screen.WaitFor("小熊和月亮");
        Assert.Contains("小熊和朋友们的温暖故事。", Screen.Shown);
    }

    [Fact]
    public void AnAlbumLoadsTwelveTracksAtATimePlaysAllAndStoresFavourites()
    {
        Screen.Page(new AudioContent(Bedtime));
        Screen.WaitFor("小兔子搬新家");
        // The first load holds 12 tracks. 小兔子堆雪人 comes later, and scrolling to the end brings the
        // count to 15.
        Assert.Contains("(12)", Screen.Shown);
        Assert.DoesNotContain("小兔子堆雪人", Screen.Shown);
        TextScreen.ScrollEnd(Screen.After("小兔子搬新家", "scroll"));
        Screen.WaitFor("小兔子说晚安");
        Assert.Contains("(15)", Screen.Shown);

        Screen.Tap("[ic_heart_unactive]");
        Assert.True(Db.CheckAlbumCollectState("a01"));
        // The index picks among the several menu icons: 1 is the second track's menu, which
        // belongs to s02.
        Screen.Tap("[ic_more_menu]", 1);
        Screen.Tap("收藏");
        Assert.True(Db.CheckAudioCollectState("s02"));
        // A second tap on 收藏 undoes the favourite.
        Screen.Tap("收藏");
        Assert.False(Db.CheckAudioCollectState("s02"));

        // Play all starts the first track and queues all 15 loaded tracks.
        Screen.Tap("播放全部");
        Screen.WaitFor("[ic_playlist]");
        Assert.Equal("s01", Player.getPlayingItem().id);
        Assert.Equal(15, Player.getPlaylist().Count);

        // Opened again, the album shows the stored favourite.
        Screen.Page(new AudioContent(Bedtime));
        Screen.WaitFor("小兔子搬新家");
        Screen.Tap("[ic_heart_active]");
        Assert.False(Db.CheckAlbumCollectState("a01"));
    }

    [Fact]
    public void ATracksMenuQueuesItsDownloadOrShowsTheNetworkTips()
    {
        Screen.Page(new AudioContent2(new FinderItem("a01", "小兔子的晚安故事", price: "0", type: 2)));
        Screen.WaitFor("小兔子的生日");
        // Index 6 is the seventh track's menu, which belongs to s07.
        Screen.Tap("[ic_more_menu]", 6);
        Screen.Tap("下载");
        Assert.True(Db.CheckDLAudioItem("s07"));
        Screen.WaitFor("[ic_downloaded]");
        Downloaded("s07");

        try
        {
            // With no network the download shows the failure tip instead of queueing, and Back
            // closes it.
            Application.internetReachability = NetworkReachability.NotReachable;
            Screen.Tap("[ic_more_menu]", 7);
            Screen.Tap("下载");
            Screen.WaitFor("网络连接失败！请检查网络设置");
            TextScreen.Back();
            Screen.WaitGone("网络连接失败");

            // On a mobile network with Wi-Fi-only downloads turned on, the item is queued only
            // after the confirmation is accepted.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, 1);
            Screen.Tap("下载");
            Screen.WaitFor("你正在使用手机网络下载, 确认下载?");
            Assert.False(Db.CheckDLAudioItem("s08"));
            Screen.Tap("确定");
            Screen.WaitGone("是否使用流量下载");
            Downloaded("s08");
        }
        finally
        {
            // Restored even when an assert fails, so later tests download over a local network
            // without the prompt.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, 0);
        }
    }

    [Fact]
    public void AlbumsLeftBeforeTheirTracksArriveTakeNothingFromTheReplies()
    {
        PlayerPrefs.SetInt("PROTOCOL", 1);
        Screen.Page(new PageMain.MainPage());
        Screen.WaitFor("月亮船");
        // The log length is taken before acting, so only lines written during this test are
        // checked.
        var logged = TestEnv.Log.Length;
        LeftBeforeTheReply("月亮船");
        Screen.Tap("听故事");
        LeftBeforeTheReply("小兔子的晚安故事");
        var gained = TestEnv.Log.Substring(logged);
        // The comma after StateAudioContent keeps it from also matching StateAudioContent2.
        foreach (var state in new[] { "StateAudioContent2", "StateAudioContent," })
            Assert.DoesNotContain("setState() called on " + state, gained);
    }

    // Opens the page behind the text and leaves it at once, while two answers from the service are
    // still being read: a further request to it waits for one of its two connections, as on a slow
    // network, so the page is gone when its reply comes.
    static void LeftBeforeTheReply(string text)
    {
        // Both responses stay open and unread, holding the connections until they are closed
        // below.
        var busy = Enumerable.Range(0, 2).Select(_ => WebRequest.Create(TestEnv.Service.BaseUrl + "media/audio/s01.wav").GetResponse()).ToList();
        TextScreen.Tap(Screen.Number(text));
        // One frame lets the tap push the page before Back pops it.
        EngineLoop.Step();
        TextScreen.Back();
        EngineLoop.Step();
        busy.ForEach(r => r.Close());
        // Runs the loop on so the held-up reply can arrive after the page has gone.
        EngineLoop.Run(2);
    }

    [Fact]
    public void APaidAlbumNotBoughtOpensThePayTipInsteadOfPlaying()
    {
        Screen.Page(new AudioContent(new Album("a05", "成语小故事", price: "3")));
        Screen.WaitFor("守株待兔");
        Screen.Tap("播放全部");
        // The tip names the album's price, 3.
        Screen.WaitFor("购买歌单3元");

        Screen.Page(new AudioContent2(new FinderItem("a03", "森林里的音乐会", price: "6", type: 2)));
        // Tapping one track of an album that was not bought also opens the tip, and nothing starts
        // playing.
        Screen.Tap("小鸟唱歌");
        Screen.WaitFor("购买歌单6元");
        Assert.Null(Player.getPlayingItem());
    }

    [Fact]
    public void ThePlayerScreenControlsPlaybackAndItsLyricsFollowTheProgress()
    {
        Screen.Page(new AudioContent(Bedtime));
        Screen.Tap("小兔子过河"); // s04: 6 s, lines at 0, 2 and 4 s
        Screen.WaitFor("小兔子站在河边想办法");
        // The lyric is cached under the persistent data path as cache/lrc/ followed by the track
        // id and .lrc.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "cache/lrc/s04.lrc")));
        Screen.Tap("[ic_playing]");
        Screen.WaitFor("[ic_paused]");
        Assert.False(Player.isPlaying());
        Screen.Tap("[ic_paused]");
        Screen.WaitFor("[ic_playing]");
        Screen.Tap("[ic_next]");
        Assert.Equal("s05", Player.getPlayingItem().id);
        Screen.WaitFor("小兔子的新衣服");
        Screen.Tap("[ic_previous]");
        Screen.WaitFor("小兔子站在河边想办法");

        Screen.WaitFor(": 24/252]");
        // The slider is the first one after the playlist icon, and moving it to 4000 must show
        // that value.
        TextScreen.Slide(Screen.After("[ic_playlist]", "slider"), 4000);
        Screen.WaitFor("[slider " + Screen.After("[ic_playlist]", "slider") + ": 4000]");
        Screen.WaitFor(": 48/252]");

        // The mode cycles: cycle, single, random, cycle.
        Screen.Tap("[ic_cycle]");
        // Two taps from cycle leave the mode at random.
        Screen.Tap("[ic_single]");
        Assert.Equal(AudioPlayer.PLAYER_MODE_RANDOM, Player.getPlayerMode());
        Screen.Tap("[ic_random]");
        Screen.WaitFor("[ic_cycle]");

        Screen.Tap("[ic_playlist]");
        Screen.Tap("小兔子和大灰狼");
        Assert.Equal("s03", Player.getPlayingItem().id);
        Screen.WaitFor("咚咚咚，是谁在敲门");
        TextScreen.Back();
        // Back closes the playlist.
        Screen.WaitGone("播放列表");

        Screen.Tap("[ic_share]");
        Assert.True(Device.WasAsked("share 小兔子和大灰狼 " + Player.getPlayingItem().url));
        // The stored record for s04 is removed so that its heart starts out inactive when it plays
        // next.
        Db.DelAudioItem("s04");
        Screen.Tap("[ic_heart_unactive]");
        Assert.True(Db.CheckAudioCollectState("s03"));
        // The next track's heart shows its own stored state, and the previous one's again.
        Screen.Tap("[ic_next]");
        Assert.Equal("s04", Player.getPlayingItem().id);
        Screen.WaitFor("[ic_heart_unactive]");
        Screen.Tap("[ic_previous]");
        Screen.WaitFor("[ic_heart_active]");
        Screen.Tap("[ic_download]");
        Downloaded("s03");
    }

    [Fact]
    public void ACachedLyricFileIsCompletedOrReplacedFromTheService()
    {
        // Cached gives the lyric's cache path, and Served gives the bytes the service holds for
        // it.
        string Cached(string id) => Path.Combine(Application.persistentDataPath, "cache/lrc/" + id + ".lrc");
        byte[] Served(string id) => new System.Net.WebClient().DownloadData(TestEnv.Service.BaseUrl + "media/lrc/" + id + ".lrc");
        Directory.CreateDirectory(Path.GetDirectoryName(Cached("s05")));
        // The s05 copy is cut to its first 15 bytes, an unfinished copy, and s06 gets an extra
        // line the service lacks. Both must end up equal to the served file.
        File.WriteAllBytes(Cached("s05"), Served("s05").Take(15).ToArray());
        File.WriteAllBytes(Cached("s06"), Served("s06").Concat(System.Text.Encoding.UTF8.GetBytes("[00:09.00]坏了\n")).ToArray());

        Screen.Page(new AudioContent(Bedtime));
        Screen.Tap("小兔子的新衣服");
        Screen.WaitFor("小兔子穿上笑哈哈");
        Assert.Contains("妈妈拿起针和线", Screen.Shown);
        Assert.Equal(Served("s05"), File.ReadAllBytes(Cached("s05")));
        Screen.Tap("[ic_next]");
        Screen.WaitFor("扑通扑通，我会游啦");
        // The extra line of the stale copy is not shown.
        Assert.DoesNotContain("坏了", Screen.Shown);
        Assert.Equal(Served("s06"), File.ReadAllBytes(Cached("s06")));
    }

    [Fact]
    public void ASlowLyricServerDoesNotHoldUpThePlayerScreen()
    {
        // A lyric server that takes the connection and does not answer.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system choose a free port. Connections wait unaccepted, so the lyric
        // request gets no reply.
        silent.Start();
        try
        {
            var lrc = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/q1.lrc";
            Player.setPlayList(new List<Song> { new Song("q1", "慢慢的歌", url: TestEnv.Wav("q1", 5000), lrc: lrc) });
            Player.setPlayerIndex(0);
            Screen.Page(new AudioPlayerContent());
            // The loading text shows at once, before the lyric request has settled.
            Assert.Contains("歌词加载中...", Screen.Shown);
            Screen.WaitFor("未找到歌词");
        }
        finally
        {
            // Stopped in finally so the port is freed even when an assert fails.
            silent.Stop();
        }
    }

    [Fact]
    public void ALyricLineWithSeveralTimesShowsItsTextAtEachInTimeOrder()
    {
        // The service no longer has the lyric; the copy kept in the cache is shown.
        var cached = Path.Combine(Application.persistentDataPath, "cache/lrc/q2.lrc");
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        // The first line carries two times, 0 s and 4 s. With the 2 s line between them, sorting
        // by time shows it both before and after 跺跺小脚跳起来.
        File.WriteAllText(cached, "[00:00.00][00:04.00]拍拍小手唱起来\n[00:02.00]跺跺小脚跳起来\n");
        var song = new Song("q2", "拍手歌", url: TestEnv.Wav("q2", 6000), lrc: TestEnv.Service.BaseUrl + "media/lrc/q2.lrc");
        Player.setPlayList(new List<Song> { song });
        Player.setPlayerIndex(0);
        Screen.Page(new AudioPlayerContent());
        Screen.WaitFor("拍拍小手唱起来\n跺跺小脚跳起来\n拍拍小手唱起来");
        // The time tags never appear as text.
        Assert.DoesNotContain("00:04.00", Screen.Shown);
    }

    [Fact]
    public void TheFloatingButtonShowsOnlyWhilePlayingAndOpensThePlayer()
    {
        Screen.Page(new AudioList());
        Screen.Tap("小兔子的晚安故事");
        Screen.WaitFor("小兔子种萝卜");
        // Nothing plays yet, so no cover for s02 is shown.
        Assert.DoesNotContain("cover/s02.png", Screen.Shown);
        Screen.Tap("小兔子种萝卜");
        Screen.WaitFor("[ic_playlist]");
        TextScreen.Back();
        Screen.WaitGone("[ic_playlist]");
        // The buttons mounted while nothing played; the track that started sets their covers turning.
        Assert.NotEmpty(CoversTurning());
        Assert.All(CoversTurning(), Assert.True);
        // The floating button is found by the playing song's pic, and it opens the player screen
        // again.
        Screen.Tap("[" + Player.getPlayingItem().pic + "]");
        Screen.WaitFor("[ic_playlist]");
        Screen.WaitFor("萝卜快长大");
    }

    [Fact]
    public void SearchListsTheMatchingSongsPlaysOneAndShowsTheEmptyImageForNoMatch()
    {
        Screen.Page(new SearchPage());
        Search("月亮");
        Screen.WaitFor("小熊和月亮");
        Assert.Contains("小兔子找月亮", Screen.Shown);
        Assert.DoesNotContain("[ic_empty]", Screen.Shown);
        // With no match, the results go and the empty image shows.
        Search("xyz");
        Screen.WaitGone("小熊和月亮");
        Assert.Contains("[ic_empty]", Screen.Shown);

        Search("月亮");
        // Index 2 is the third result's menu, and its heart stores s24 as a favourite.
        Screen.Tap("[ic_more_menu]", 2);
        Screen.Tap("[ic_heart_unactive]");
        Assert.True(Db.CheckAudioCollectState("s24"));
        Screen.WaitFor("[ic_heart_active]");
        Screen.Tap("月亮船");
        Screen.WaitFor("[ic_playlist]");
        Assert.Equal("s16", Player.getPlayingItem().id);
    }

    // Left by its back arrow before the results come, the page (pushed over another, here as a
    // dialog route) handles no results.
    [Fact]
    public void SearchResultsArrivingAfterThePageWasLeftAreIgnored()
    {
        Screen.Dialog(context => new SearchPage());
        // The input and the back arrow are found before typing, while the page is fully shown.
        var input = Screen.After("搜索", "input");
        var arrow = Screen.Number("[ic_arrow_gray]");
        var logged = TestEnv.Log.Length;
        TextScreen.Type(input, "月亮");
        TextScreen.Submit(input);
        TextScreen.Tap(arrow);
        EngineLoop.Step();
        Screen.WaitGone("搜索");
        // Expects no log line naming _StateSearchPage within the wait of 2, and a failure prints
        // what was logged.
        Assert.False(TestEnv.Wait(() => TestEnv.Log.Substring(logged).Contains("_StateSearchPage"), 2), TestEnv.Log.Substring(logged));
    }

    static void Search(string text)
    {
        var input = Screen.After("搜索", "input");
        TextScreen.Type(input, text);
        TextScreen.Submit(input);
        // One frame lets the submit start the search before the test waits for the searching text
        // to go.
        EngineLoop.Step();
        Screen.WaitGone("正在检索...");
    }

    [Fact]
    public void TheSleepTimerStopsPlaybackWhileThePlayerScreenIsOpen()
    {
        Screen.Page(new AudioContent(new Album("a02", "月亮船", price: "0")));
        Screen.Tap("星星的眼睛");
        Screen.WaitFor("[ic_playing]");

        var sleep = SleepManager.getInstance();
        sleep.timers = 1;
        sleep.startTimer();
        var timer = (Timer)typeof(SleepManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sleep);
        // Shortened after the timer has started, so it fires within the wait.
        timer.Interval = 100; // a minute is too long to wait for here

        Assert.True(TestEnv.Wait(() => !Player.isPlaying() && Player.getPlayingItem() == null));
        // After the stop, the player screen shows the paused icon and keeps the track's title.
        Screen.WaitFor("[ic_paused]");
        Assert.Contains("星星的眼睛", Screen.Shown);
    }
}
