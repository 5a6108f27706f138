using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AudioManager;
using Bean;
using Common;
using PageParent;
using Pay;
using Unity.UIWidgets.engine;
using UnityEngine;
using Xunit;
using Billing = com.unity.android.helper.pay.Pay;
using Device = com.unity.android.helper.Device;
using Timer = System.Timers.Timer;

// The parent page (ParentPage) with its three tabs, acted on through the text screen.
public class ParentPageTests
{
    public ParentPageTests()
    {
        TestEnv.Init();
        PayTool.GetInstance()._initSDK();
    }

    static string LastUrl()
    {
        lock (Application.OpenedUrls) return Application.OpenedUrls.LastOrDefault();
    }

    static string Doc(string page) => new Uri(BaseIP.FINDER).GetLeftPart(UriPartial.Authority) + "/docs/" + page;

    [Fact]
    public void SigningInShowsTheNameTheMemberButtonSwitchesTabAndSigningOutClearsIt()
    {
        Screen.Page(new ParentPage());
        Screen.Tap("点击登陆");
        Screen.Tap("用户使用协议");
        Assert.Equal(Doc("agreement.html"), LastUrl());
        Screen.Tap("[ic_wechat]");
        Screen.WaitGone("选择登录方式");
        Assert.Equal(Environment.UserName, Screen.Beside("[ic_log_default_cover]"));

        Screen.Tap("会员中心");
        Screen.WaitFor("专享属于你的权益");
        Screen.Tap("功能设置");
        Screen.Tap("退出登录");
        Screen.WaitFor("点击登陆");
        Assert.Equal("会员名称", Screen.Beside("[ic_log_default_cover]"));
        Assert.DoesNotContain("退出登录", Screen.Shown);
    }

    [Fact]
    public void FunctionSettingsStoreTheSwitchesSetTheSleepTimerAndClearTheCache()
    {
        // A track played from the service (s01: 3 s, 48044 bytes) is kept in the device's cache.
        var cache = Path.Combine(Application.persistentDataPath, "download", "cache");
        if (Directory.Exists(cache)) Directory.Delete(cache, true);
        var player = AudioPlayer.getInstance();
        player.setPlayList(new List<Song> { CollectDownloadTests.Track("s01", "小兔子找月亮") });
        player.setPlayerIndex(0);
        Assert.True(TestEnv.Wait(() => player.isPlaying()));
        player.stop();
        PlayerPrefs.SetInt(Constants.KEY_ONLY_WIFI_DL, 0);
        PlayerPrefs.SetInt(Constants.KEY_4G_TIP, 1);
        PlayerPrefs.SetInt(Constants.KEY_SLEEP, 0);
        var sleep = SleepManager.getInstance();
        sleep.timers = 0;
        Screen.Page(new ParentPage());

        TextScreen.Switch(Screen.After("仅WIFI下载", "switch"));
        TextScreen.Switch(Screen.After("切换4G提醒", "switch"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL));
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.KEY_4G_TIP));
        Screen.WaitFor("[switch " + Screen.After("仅WIFI下载", "switch") + ": on]");
        PlayerPrefs.SetInt(Constants.KEY_4G_TIP, 1);

        // Sleep mode on, a typed delay clamped to 720, then a preset; closing starts the timer.
        Screen.Tap("不开启");
        TextScreen.Switch(Screen.After("睡眠模式", "switch"));
        TextScreen.Type(Screen.After("自定义", "input"), "900");
        EngineLoop.Step();
        Screen.WaitFor("[input " + Screen.After("自定义", "input") + ": 720]");
        Assert.Equal("720分钟后", Screen.Beside("睡眠模式"));
        Screen.Tap("30分钟后");
        Assert.Equal(30, sleep.timers);
        Assert.Equal("30分钟后", Screen.Beside("睡眠模式"));
        TextScreen.Back();
        Screen.WaitGone("自定义");
        var timer = typeof(SleepManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(30 * 60 * 1000, ((Timer)timer.GetValue(sleep)).Interval);

        // Turned off, closing stops the timer; turned on with no delay left (the timer has stopped
        // playback), closing starts none.
        Screen.Tap("30分钟后");
        TextScreen.Switch(Screen.After("睡眠模式", "switch"));
        TextScreen.Back();
        Screen.WaitGone("自定义");
        Assert.Null(timer.GetValue(sleep));
        sleep.timers = 0;
        Screen.Tap("不开启");
        TextScreen.Switch(Screen.After("睡眠模式", "switch"));
        TextScreen.Back();
        Screen.WaitGone("自定义");
        Assert.Null(timer.GetValue(sleep));
        PlayerPrefs.SetInt(Constants.KEY_SLEEP, 0);

        Assert.Equal("46.9KB", Screen.Beside("清除缓存"));
        Screen.Tap("46.9KB");
        Screen.WaitFor("当前应用缓存大小为46.9KB, 确定清理？");
        Screen.Tap("确定清理");
        Screen.WaitGone("确定清理");
        Assert.Equal("0B", Screen.Beside("清除缓存"));
        Assert.False(Directory.Exists(cache));
    }

    [Fact]
    public void TheMemberCentreShowsNotSubscribedAndReachesBillingWhichStaysUnpaid()
    {
        Screen.Page(new ParentPage());
        Screen.Tap("会员中心");
        Screen.WaitFor("专享属于你的权益");
        Assert.Contains(Screen.Shown.Split('\n'), line => line.EndsWith("> 购买"));
        Assert.DoesNotContain(Screen.Shown.Split('\n'), line => line.EndsWith("> 取消订阅"));
        Screen.Tap("年卡120元");
        Screen.Tap("购买");
        Assert.True(Device.WasAsked("subscribe " + PayTool.PRODUCT_SUBSCRIBE_YEAR));
        Assert.False(PayTool.GetInstance()._isSubscribedState());
        Screen.Tap("《会员服务条款》");
        Assert.Equal(Doc("terms.html"), LastUrl());

        // The manage button shows only to a subscriber, which only this test's own mark makes.
        Billing.MarkPaidForTest(PayTool.PRODUCT_SUBSCRIBE_MONTH);
        try
        {
            Screen.Page(new ParentPage());
            Screen.Tap("会员中心");
            Screen.Tap("取消订阅");
            Assert.True(Device.WasAsked("subscribeManager"));
        }
        finally
        {
            Billing.UnmarkPaidForTest(PayTool.PRODUCT_SUBSCRIBE_MONTH);
        }
    }

    [Fact]
    public void ParentalControlStoresTheLimitAndLockTimesWhichThenBlockPlaying()
    {
        // No lock period can hold the last minute of a day (the end is at most 23:59).
        var now = DateTime.Now.TimeOfDay;
        if (now >= new TimeSpan(23, 59, 0)) Thread.Sleep(TimeSpan.FromDays(1) - now + TimeSpan.FromSeconds(1));
        PlayerPrefs.DeleteKey(Constants.KEY_PLAYER_TIMER);
        PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);
        PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER, 0);
        foreach (var key in new[] { Constants.KEY_LOCK_TIMER_FIRST, Constants.KEY_LOCK_TIMER_SECOND, Constants.KEY_LOCK_TIMER_THIRD, Constants.KEY_LOCK_TIMER_FOURTH })
            PlayerPrefs.DeleteKey(key);
        var control = new ParentControler.ParentControler();
        Screen.Page(new ParentPage());
        Screen.Tap("家长控制");

        Screen.Tap("不限时");
        TextScreen.Pick(Screen.After("时长限制", "picker"), 1);
        Screen.Tap("确定");
        Assert.Equal("5分钟", Screen.Beside("每日观看时长"));
        Assert.Equal(5, PlayerPrefs.GetInt(Constants.KEY_PLAYER_TIMER));

        TextScreen.Switch(Screen.After("禁播时段", "switch"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.KEY_LOCK_PLAYER));
        // Each time shows 00:00 until set: weekdays and weekends both locked from 00:00 to 23:59.
        LockTime(0, 0, 0);
        LockTime(1, 23, 59);
        LockTime(1, 0, 0);
        LockTime(2, 23, 59);
        Assert.Equal(new[] { "00:00", "23:59", "00:00", "23:59" },
            new[] { Constants.KEY_LOCK_TIMER_FIRST, Constants.KEY_LOCK_TIMER_SECOND, Constants.KEY_LOCK_TIMER_THIRD, Constants.KEY_LOCK_TIMER_FOURTH }
                .Select(k => PlayerPrefs.GetString(k)));
        Assert.True(control._IsInControlTime());
        Assert.True(control._IsPlayBlocked());

        TextScreen.Switch(Screen.After("禁播时段", "switch"));
        Assert.False(control._IsPlayBlocked());

        // Five minutes played is still within a limit of five; one more is over it.
        Play(control, 5);
        Assert.False(control._IsPlayBlocked());
        Play(control, 1);
        Assert.True(control._IsOutOfPlayerDuration());
        Assert.True(control._IsPlayBlocked());

        PlayerPrefs.DeleteKey(Constants.KEY_PLAYER_TIMER);
        PlayerPrefs.SetInt(Constants.KEY_PLAYER_PLAYED_DURATION, 0);
    }

    [Fact]
    public void ALockPeriodOverMidnightBlocksPlaying()
    {
        // From a minute ago until a minute before that on the next day: the start is later than
        // the end, and now is inside.
        var now = DateTime.Now;
        PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER, 1);
        foreach (var key in new[] { Constants.KEY_LOCK_TIMER_FIRST, Constants.KEY_LOCK_TIMER_THIRD }) PlayerPrefs.SetString(key, now.AddMinutes(-1).ToString("HH:mm"));
        foreach (var key in new[] { Constants.KEY_LOCK_TIMER_SECOND, Constants.KEY_LOCK_TIMER_FOURTH }) PlayerPrefs.SetString(key, now.AddMinutes(-2).ToString("HH:mm"));
        try
        {
            Assert.True(new ParentControler.ParentControler()._IsInControlTime());
        }
        finally
        {
            PlayerPrefs.SetInt(Constants.KEY_LOCK_PLAYER, 0);
        }
    }

    // Opens the nth time still showing 00:00 and picks the hour and minute.
    static void LockTime(int nth, int hour, int minute)
    {
        Screen.Tap("00:00", nth);
        TextScreen.Pick(Screen.After("请设置禁播时段", "picker"), hour);
        TextScreen.Pick(Screen.After("请设置禁播时段", "picker", 1), minute);
        Screen.Tap("确定");
        Screen.WaitGone("请设置禁播时段");
    }

    // A play session of the given minutes, as if it had started that long ago.
    static void Play(ParentControler.ParentControler control, int minutes)
    {
        control._StartPlay();
        PlayerPrefs.SetString(Constants.KEY_PLAYER_START, DateTime.Now.AddMinutes(-minutes).ToString());
        control._EndPlay();
    }
}
