using System;
using System.IO;
using System.Linq;
using AudioManager;
using Bean;
using Common;
using Data;
using Evnero.Book;
using PictureBook;
using Unity.UIWidgets.engine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The picture-book dialog (PBTask) on the text screen, against the service stand-in, with the
// catalogue loaded as the main scene's Init loads it.
public class PictureBookTests : IDisposable
{
    public PictureBookTests()
    {
        ReaderTests.Catalogued("pb01");
        NoParentalLimits();
    }

    public void Dispose()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, 0);
        NoParentalLimits();
    }

    internal static void NoParentalLimits()
    {
        PlayerPrefs.DeleteKey(Constants.KEY_PLAYER_TIMER);
        PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);
        PlayerPrefs.DeleteKey(Constants.KEY_PLAYER_DATE);
        PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER, 0);
    }

    // The book dialog for one of the service's books, opened as the app's pages open it.
    static void Open(string id, string name)
    {
        Screen.Dialog(context => new PBTask(new BookItem { id = id, name = name, type = 3, price = "0" }));
    }

    [Fact]
    public void TheBookDialogDownloadsTheBookThenPlayingStopsTheAudioAndOpensTheReader()
    {
        var player = AudioPlayer.getInstance();
        player.setPlayList(new[] { new Song("bg", "bg", url: TestEnv.Wav("bg", 5000)) }.ToList());
        player.setPlayerIndex(0);
        Assert.True(TestEnv.Wait(() => player.isPlaying()));
        PlayerPrefs.DeleteKey(Constants.KEY_PLAYER_START);

        Open("pb02", "三只小猪");
        Screen.WaitFor("需要下载 857B, 后播放");
        Screen.Tap("确定");
        Screen.WaitFor("已下载 0%");
        Screen.WaitFor("立即播放");
        Assert.Contains("pb02", SqliteHelper.GetInstance()._GetAllBooks().Select(b => b.id));

        Screen.Tap("确定");
        Screen.WaitGone("立即播放");
        Assert.False(player.isPlaying());
        Assert.True(TestEnv.Wait(() => SceneManager.GetActiveScene().name == "ReadBookScene" && PlayerPrefs.HasKey(Constants.KEY_PLAYER_START)));
        Assert.Same(ReaderTests.Catalogued("pb02").bookAssetRef_, BookManager.GetInstance().currentReadBookAR_);

        // Downloaded: the dialog offers reading at once.
        Open("pb02", "三只小猪");
        Screen.WaitFor("立即播放");
        new GameObject("Return").AddComponent<UI_ReturnMainMenu>().ReturnMainMenu();
        Assert.True(TestEnv.Wait(() => SceneManager.GetActiveScene().name != "ReadBookScene"));
    }

    [Fact]
    public void TheBookDialogChecksTheNetworkAndTheCatalogue()
    {
        PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, 1);
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Open("pb01", "小猫钓鱼");
        Screen.Tap("确定");
        Screen.WaitFor("你正在使用手机网络下载, 要使用857B手机流量，确认下载?");
        Screen.Tap("取消");
        Screen.WaitGone("是否使用流量下载");

        Application.internetReachability = NetworkReachability.NotReachable;
        Open("pb01", "小猫钓鱼");
        Screen.Tap("确定");
        Screen.WaitFor("网络连接失败！请检查网络设置");
        Assert.DoesNotContain("pb01", SqliteHelper.GetInstance()._GetAllBooks().Select(b => b.id));

        Open("pb09", "不在目录里");
        Screen.WaitFor("出错啦！请重试");
    }

    // A download that fails shows the error and records nothing; a book whose dialog was closed
    // while it downloaded is recorded when the download ends, with nothing set on the dialog.
    [Fact]
    public void AFailedDownloadShowsTheErrorAndABookWhoseDialogWasClosedIsRecordedWhenItEnds()
    {
        // The book's files are gone from where they are fetched once its size is known.
        var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddressableAssets", "pb04_book.json");
        Open("pb04", "龟兔赛跑");
        Screen.WaitFor("需要下载");
        File.Move(file, file + ".gone");
        try
        {
            Screen.Tap("确定");
            Screen.WaitFor("出错啦！请重试");
        }
        finally
        {
            File.Move(file + ".gone", file);
        }
        Assert.DoesNotContain("pb04", SqliteHelper.GetInstance()._GetAllBooks().Select(b => b.id));

        var logged = TestEnv.Log.Length;
        Open("pb04", "龟兔赛跑");
        Screen.Tap("确定");
        TextScreen.Back();
        Assert.True(TestEnv.Wait(() => SqliteHelper.GetInstance()._GetAllBooks().Any(b => b.id == "pb04")));
        Assert.DoesNotContain("_StatePBTask", TestEnv.Log.Substring(logged));
    }

    // The shelf, opened from the main screen's menu and left before its categories, then before a
    // category's books, have been handled: nothing is set on its states once they are gone, and
    // its tabs match its pages before and after the categories arrive.
    [Fact]
    public void TheShelfsTabsMatchItsPagesAndLeavingItEarlySetsNothingOnIt()
    {
        PlayerPrefs.SetInt("PROTOCOL", 1);
        Screen.Page(new PageMain.MainPage());
        var logged = TestEnv.Log.Length;
        Screen.Tap("绘本");
        TextScreen.Back();
        EngineLoop.Run(1);
        Assert.DoesNotContain("_StatePBook", TestEnv.Log.Substring(logged));

        Screen.Tap("绘本");
        Screen.Tap("经典童话");
        TextScreen.Back();
        EngineLoop.Run(1);
        Assert.DoesNotContain("_StatePBPageItem", TestEnv.Log.Substring(logged));
        Assert.DoesNotContain("does not match the number of tabs", TestEnv.Log.Substring(logged));
    }

    [Fact]
    public void ReturningFromTheReaderAddsThePlayedMinutesAndTheDailyLimitThenBlocks()
    {
        // Yesterday's minutes do not count today, whether reading ends first or the limit is checked first.
        PlayerPrefs.SetInt(Constants.KEY_PLAYER_TIMER, 5);
        PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 100);
        PlayerPrefs.SetString(Constants.KEY_PLAYER_DATE, DateTime.Now.AddDays(-1).ToString());
        var control = new ParentControler.ParentControler();

        // Six minutes of reading, over the limit of five.
        PlayerPrefs.SetString(Constants.KEY_PLAYER_START, DateTime.Now.AddMinutes(-6).ToString());
        new GameObject("Return").AddComponent<UI_ReturnMainMenu>().ReturnMainMenu();
        Assert.Equal(6, PlayerPrefs.GetInt(Constants.KEY_PLAYER_PLAYED_DURATION));
        Assert.True(control._IsOutOfPlayerDuration());

        PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 100);
        PlayerPrefs.SetString(Constants.KEY_PLAYER_DATE, DateTime.Now.AddDays(-1).ToString());
        Assert.False(control._IsOutOfPlayerDuration());
    }
}
