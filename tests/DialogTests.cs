/*
 * Opens the app's own dialogs, taps their texts and checks the effects. Those effects are URLs
 * opened, preferences written, the app quitting, and billing requests recorded in Device.Calls.
 * The constructor initialises billing for every test, because the pay-tip choices reach it.
 */
using System;
using System.Linq;
using Common;
using ParentControler;
using Pay;
using Unity.UIWidgets.engine;
using UnityEngine;
using Xunit;
using Device = com.unity.android.helper.Device;

// The app's own dialogs, each opened as its pages open them.
public class DialogTests
{
    public DialogTests()
    {
        TestEnv.Init();
        PayTool.GetInstance()._initSDK();
    }

    static string Doc(string page) => new Uri(BaseIP.FINDER).GetLeftPart(UriPartial.Authority) + "/docs/" + page;

    static string LastUrl()
    {
        // Yields null when no URL has been opened yet.
        lock (Application.OpenedUrls) return Application.OpenedUrls.LastOrDefault();
    }

    [Fact]
    public void TheAgreementOpensItsDocumentsIgnoresBackQuitsOnDisagreeAndIsStoredOnAgree()
    {
        PlayerPrefs.DeleteKey("PROTOCOL");
        Screen.Dialog(context => new Protocol());
        Screen.Tap("魔耳朵用户服务协议");
        Assert.Equal(Doc("terms.html"), LastUrl());
        Screen.Tap("隐私政策");
        Assert.Equal(Doc("privacy.html"), LastUrl());

        TextScreen.Back();
        // Runs one frame after Back so the dialog has a chance to react; it must still be shown,
        // because its disagree text is tapped next.
        EngineLoop.Step();
        Screen.Tap("不同意并退出");
        Assert.True(Application.HasQuit);
        Application.HasQuit = false;
        // Disagreeing quits without storing consent, so the key still reads 0.
        Assert.Equal(0, PlayerPrefs.GetInt("PROTOCOL"));
        // With HasQuit reset, the dialog is still on screen, so the same dialog can then be agreed
        // to.
        Screen.WaitFor("温馨提示");

        Screen.Tap("同意");
        Screen.WaitGone("温馨提示");
        Assert.Equal(1, PlayerPrefs.GetInt("PROTOCOL"));
    }

    [Fact]
    public void EachChoiceOfThePayTipReachesBillingAndClosesIt()
    {
        var choices = new[]
        {
            ("购买歌单9元", "buy album-7 9"),
            ("月卡15元", "subscribe " + PayTool.PRODUCT_SUBSCRIBE_MONTH),
            ("年卡120元", "subscribe " + PayTool.PRODUCT_SUBSCRIBE_YEAR)
        };
        foreach (var (choice, call) in choices)
        {
            // Cleared on each round so WasAsked sees only the request made by this choice.
            lock (Device.Calls) Device.Calls.Clear();
            Screen.Dialog(context => new PayTipDialog("album", "9", "album-7"));
            Screen.Tap(choice);
            Screen.Tap("购买");
            Screen.WaitGone("VIP专属");
            Assert.True(Device.WasAsked(call), call);
        }
        // None of the three requests marks the album as paid or the user as subscribed.
        Assert.False(PayTool.GetInstance()._isHavePayed("album-7"));
        Assert.False(PayTool.GetInstance()._isSubscribedState());
    }

    [Fact]
    public void TheControllerTipShowsItsMessageAndCloses()
    {
        Screen.Dialog(context => new ControllerTip("当前已超出今日可播放时长"));
        Screen.WaitFor("当前已超出今日可播放时长");
        Screen.Tap("确定");
        Screen.WaitGone("当前已超出今日可播放时长");
    }
}
