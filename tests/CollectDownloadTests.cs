using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioManager;
using Bean;
using Common;
using Data;
using DL;
using PageCollect;
using PageDL;
using Unity.UIWidgets.engine;
using UnityEngine;
using Xunit;

// The favourites page (albums, songs) and the downloads page (songs, books), acted on through the
// text screen; records are stored through the app's own database helper, as its pages store them.
public class CollectDownloadTests : IDisposable
{
    static SqliteHelper Db => SqliteHelper.GetInstance();
    static AudioPlayer Player => AudioPlayer.getInstance();

    public CollectDownloadTests()
    {
        TestEnv.Init();
        Player.stop();
    }

    public void Dispose()
    {
        Player.stop();
        PictureBookTests.NoParentalLimits();
    }

    internal static Song Track(string id, string title) =>
        new Song(id, title, url: TestEnv.Service.BaseUrl + "media/audio/" + id + ".wav");

    static void Stored(string id, string name, string price) =>
        Db.InsertAlbumItem(new Album(id, name, TestEnv.Service.BaseUrl + "media/cover/" + id + ".png", price: price));

    // The albums tab shows the stored albums (a paid one tagged); edit mode deletes one for good; a
    // tap opens the album.
    [Fact]
    public void FavouriteAlbumsShowInTheGridEditModeDeletesOneForGoodAndATapOpensIt()
    {
        Stored("a02", "月亮船", "0");
        Stored("a05", "成语小故事", "3");
        Screen.Page(new Collect());
        Screen.WaitFor("月亮船");
        Assert.Contains("[ic_vip_tag]", Screen.Shown);

        Screen.Tap("[ic_edit]");
        Screen.Tap("[ic_delete]", Db.GetAlbums().FindIndex(a => a.id == "a05"));
        Screen.WaitGone("成语小故事");
        Assert.False(Db.CheckAlbumCollectState("a05"));
        Screen.Page(new Collect());
        Screen.WaitFor("月亮船");
        Assert.DoesNotContain("成语小故事", Screen.Shown);

        Screen.Tap("月亮船");
        Screen.WaitFor("星星的眼睛");
    }

    // The songs tab lists the stored order; a drag down and one up are stored; edit mode deletes;
    // a tap plays the song with the list as the playlist.
    [Fact]
    public void FavouriteSongsKeepTheirStoredOrderWhichADragChangesAndEditModeDeletes()
    {
        foreach (var s in Db.GetSongs()) Db.DelAudioItem(s.id);
        Db.InsertAudioItem(Track("s09", "小兔子数星星"));
        Db.InsertAudioItem(Track("s10", "小兔子和小松鼠"));
        Db.InsertAudioItem(Track("s11", "小兔子的雨伞"));
        Screen.Page(new Collect());
        Screen.Tap("歌曲");
        Assert.EndsWith("1\n<5> 小兔子数星星\n2\n<6> 小兔子和小松鼠\n3\n<7> 小兔子的雨伞\n[reorder 8: 3]", Screen.Shown);

        // The first song dragged to the end, then the last one up a place.
        TextScreen.Reorder(8, 0, 2);
        EngineLoop.Step();
        Assert.Equal(new[] { "s10", "s11", "s09" }, Db.GetSongs().Select(s => s.id));
        Assert.EndsWith("<5> 小兔子和小松鼠\n2\n<6> 小兔子的雨伞\n3\n<7> 小兔子数星星\n[reorder 8: 3]", Screen.Shown);
        TextScreen.Reorder(8, 2, 1);
        EngineLoop.Step();
        Assert.Equal(new[] { "s10", "s09", "s11" }, Db.GetSongs().Select(s => s.id));

        Screen.Tap("[ic_edit]");
        Screen.Tap("[ic_delete]", 1);
        Screen.WaitGone("小兔子数星星");
        Assert.Equal(new[] { "s10", "s11" }, Db.GetSongs().Select(s => s.id));
        Screen.Tap("完成");
        // After the delete a drag still moves a song, and a new favourite goes to the end.
        TextScreen.Reorder(Screen.After("小兔子的雨伞", "reorder"), 0, 1);
        EngineLoop.Step();
        Assert.Equal(new[] { "s11", "s10" }, Db.GetSongs().Select(s => s.id));
        Db.InsertAudioItem(Track("s09", "小兔子数星星"));
        Assert.Equal(new[] { "s11", "s10", "s09" }, Db.GetSongs().Select(s => s.id));
        Screen.Tap("小兔子的雨伞");
        Screen.WaitFor("[ic_playlist]");
        Assert.Equal("s11", Player.getPlayingItem().id);
        Assert.Equal(new[] { "s11", "s10" }, Player.getPlaylist().Select(s => s.id));
    }

    // A queued download waits, shows its percent while it runs, stops on pause and finishes on
    // resume, fetching only the rest into its temp file; the finished row plays the downloaded file;
    // its delete removes the record and the file.
    [Fact]
    public void ADownloadShowsItsPercentPausesResumesThenPlaysLocallyAndDeletesItsFile()
    {
        foreach (var s in Db.GetAllDLAudioItems()) Db.delDLAudioItem(s.id);
        using (var held = new HeldSong("dl01", 12500))
        {
            var song = new Song("dl01", "慢慢下载的故事", url: held.Url);
            Db.InsertDLAudioItem(song);
            LoopDLUtil.GetInstance()._AddTask(song);
            Screen.Page(new DLPage());
            Screen.WaitFor("等待下载");
            // Half of the file has come: 50%, shown at the last multiple of 4.
            Screen.WaitFor("48%");
            Screen.Tap("[ic_dl_ing]");
            Screen.WaitFor("[ic_dl_paused]");
            Assert.Equal(Status.STATUS_STOPPED, Db.GetDLStatus("dl01"));
            held.Release();
            Screen.Tap("[ic_dl_paused]");
            Assert.True(TestEnv.Wait(() => Db.GetDLStatus("dl01") == Status.STATUS_FINISHED, 20));
            Assert.NotEqual(0, held.ResumedFrom);
        }
        var file = Db.getDLPath("dl01");
        Assert.Equal(44 + 16 * 12500, new FileInfo(file).Length);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(file), "*dl01.wav.temp"));
        Screen.WaitGone("[ic_dl_");

        // Opened again, the page reads the finished row from the database.
        Screen.Page(new DLPage());
        Screen.Tap("慢慢下载的故事");
        Screen.WaitFor("[ic_playlist]");
        Assert.Equal(file, Player.getPlayingItem().url);
        Assert.True(TestEnv.Wait(() => Player.isPlaying()));
        TextScreen.Back();
        Screen.Tap("[ic_edit]");
        Screen.Tap("[ic_delete]");
        Screen.WaitGone("慢慢下载的故事");
        Assert.False(Db.CheckDLAudioItem("dl01"));
        Assert.False(File.Exists(file));
    }

    // A server that gives no length fails the download at once, with nothing fetched and no
    // percent, both from the queue and from the pool's jobs.
    [Fact]
    public void ADownloadWhoseServerGivesNoLengthFailsWithoutFetching()
    {
        foreach (var s in Db.GetAllDLAudioItems()) Db.delDLAudioItem(s.id);
        using (var held = new HeldSong("dl02", 2000, length: false))
        {
            held.Release();
            var song = new Song("dl02", "没有长度的故事", url: held.Url);
            Db.InsertDLAudioItem(song);
            LoopDLUtil.GetInstance()._AddTask(song);
            Screen.Page(new DLPage());
            Assert.True(TestEnv.Wait(() => Db.GetDLStatus("dl02") == Status.STATUS_ERROR, 20));
            Screen.WaitFor("[ic_dl_paused]");
            Assert.Contains(" 0%\n", Screen.Shown);
            Assert.Equal(0, held.Gets);

            // The pool's job asks for the length with a GET of its own, and fetches nothing more.
            PoolManager.GetInstance().StartJob(new Song("dl03", "没有长度的故事", url: held.Url));
            Assert.True(TestEnv.Wait(() => Db.GetDLStatus("dl03") == Status.STATUS_ERROR, 20));
            Assert.Equal(1, held.Gets);
        }
    }

    // A song started again while its pool job downloads waits for that job to let go of the temp
    // file, then resumes it and finishes.
    [Fact]
    public void APoolJobStartedAgainWhileItDownloadsFinishesTheSong()
    {
        using (var held = new HeldSong("dl04", 12500))
        {
            var song = new Song("dl04", "重新开始的故事", url: held.Url);
            var temp = Path.Combine(Application.persistentDataPath, "download/audio/dl04.wav.temp");
            PoolManager.GetInstance().StartJob(song);
            Assert.True(TestEnv.Wait(() => File.Exists(temp) && new FileInfo(temp).Length > 0, 20));
            PoolManager.GetInstance().StartJob(song);
            // Time for the second job to start, were it not to wait.
            TestEnv.Wait(() => false, 1);
            held.Release();
            Assert.True(TestEnv.Wait(() => Db.GetDLStatus("dl04") == Status.STATUS_FINISHED, 20));
        }
        var file = Path.Combine(Application.persistentDataPath, "download/audio/dl04.wav");
        Assert.Equal(44 + 16 * 12500, new FileInfo(file).Length);
    }

    // The books tab shows the recorded books; a tap opens the book dialog, or the parental tip
    // inside a lock period; edit mode deletes a record.
    [Fact]
    public void DownloadedBooksOpenTheBookDialogUnlessLockedAndEditModeDeletesOne()
    {
        ReaderTests.Catalogued("pb01");
        Db.InsertBookItem(new BookItem { id = "pb01", name = "小猫钓鱼", pic = TestEnv.Service.BaseUrl + "media/cover/pb01.png", type = 3 });
        Screen.Page(new DLPage());
        Screen.Tap("绘本");
        Screen.Tap("小猫钓鱼");
        Screen.WaitFor("需要下载 857B, 后播放");
        TextScreen.Back();
        Screen.WaitGone("需要下载");

        // Locked all day (no lock period can hold the last minute of a day).
        var now = DateTime.Now.TimeOfDay;
        if (now >= new TimeSpan(23, 59, 0)) Thread.Sleep(TimeSpan.FromDays(1) - now + TimeSpan.FromSeconds(1));
        PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER, 1);
        foreach (var key in new[] { Constants.KEY_LOCK_TIMER_FIRST, Constants.KEY_LOCK_TIMER_THIRD }) PlayerPrefs.SetString(key, "00:00");
        foreach (var key in new[] { Constants.KEY_LOCK_TIMER_SECOND, Constants.KEY_LOCK_TIMER_FOURTH }) PlayerPrefs.SetString(key, "23:59");
        Screen.Tap("小猫钓鱼");
        Screen.WaitFor("当前处于禁止播放时间段");
        Screen.Tap("确定");
        Screen.WaitGone("当前处于禁止播放时间段");
        Assert.DoesNotContain("需要下载", Screen.Shown);

        Screen.Tap("[ic_edit]");
        Screen.Tap("[ic_delete]", Db._GetAllBooks().FindIndex(b => b.id == "pb01"));
        Screen.WaitGone("小猫钓鱼");
        Assert.DoesNotContain("pb01", Db._GetAllBooks().Select(b => b.id));
    }

    // Serves one WAV, holding back the second half of each GET until released, so that a download
    // can be seen (and paused) halfway; "Range: bytes=N-" gets the rest from N, as the service
    // answers. Without a length it sends the body chunked, as a server that names none.
    sealed class HeldSong : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly ManualResetEventSlim released = new ManualResetEventSlim();
        readonly byte[] body;
        readonly bool length;
        int gets;
        public readonly string Url;
        public int Gets => gets;
        public int ResumedFrom { get; private set; }

        public HeldSong(string name, int ms, bool length = true)
        {
            this.length = length;
            body = File.ReadAllBytes(TestEnv.Wav(name, ms));
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Url = prefix + name + ".wav";
            // Mono's listener still says it is listening once closed, so the loop ends on the
            // closed listener's exception.
            new Thread(() =>
            {
                try { while (true) { var ctx = listener.GetContext(); new Thread(() => Answer(ctx)) { IsBackground = true }.Start(); } }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                var range = ctx.Request.Headers["Range"];
                var from = range == null ? 0 : int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                if (from > 0) ctx.Response.StatusCode = 206;
                if (length) ctx.Response.ContentLength64 = body.Length - from;
                else ctx.Response.SendChunked = true;
                if (ctx.Request.HttpMethod == "GET")
                {
                    Interlocked.Increment(ref gets);
                    if (from > 0) ResumedFrom = from;
                    var half = Math.Max(from, body.Length / 2);
                    ctx.Response.OutputStream.Write(body, from, half - from);
                    ctx.Response.OutputStream.Flush();
                    released.Wait();
                    ctx.Response.OutputStream.Write(body, half, body.Length - half);
                }
                ctx.Response.Close();
            }
            catch (Exception) { } // the app gave up the connection
        }

        public void Release() => released.Set();

        public void Dispose()
        {
            released.Set();
            listener.Close();
        }
    }
}
