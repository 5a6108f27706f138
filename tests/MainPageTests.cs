/*
 * Starts the app as the player does and walks the main screen: the first-run agreement, discovery
 * items, the exit dialog, the parent gate and the menu pages. The constructor marks the agreement
 * as accepted. Start then makes sure the catalogue holds pb03, replaces any earlier splash object,
 * and waits for the list to show. Dispose destroys the splash and clears HasQuit, so the next test
 * begins from a fresh screen.
 */
using System;
using Unity.UIWidgets.engine;
using UnityEngine;
using Xunit;
using Device = com.unity.android.helper.Device;

// The app as the player starts it: the main scene's Init loads the book catalogue, and its panel,
// PageMain.Splash, mounts its widget.
public class MainPageTests : IDisposable
{
    /// <summary>
    /// The splash object of the current run; Start destroys the previous one so that only one main
    /// screen is mounted at a time.
    /// </summary>
    GameObject splash;

    public MainPageTests()
    {
        TestEnv.Init();
        PlayerPrefs.SetInt("PROTOCOL", 1);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(splash);
        Application.HasQuit = false;
    }

    void Start()
    {
        // Waits until the catalogue holds pb03, which the discovery list shows.
        ReaderTests.Catalogued("pb03");
        UnityEngine.Object.Destroy(splash);
        splash = new GameObject("Splash");
        splash.AddComponent<PageMain.Splash>();
        Screen.WaitFor("经典故事");
    }

    [Fact]
    public void TheMainScreenShowsTheMenuRailAndTheDiscoveryAndTheAgreementOnAFirstRunOnly()
    {
        // With the key deleted this counts as a first run, so the agreement dialog appears.
        PlayerPrefs.DeleteKey("PROTOCOL");
        Start();
        foreach (var text in new[] { "[ic_log]", "听故事", "绘本", "我的", "今日推荐", "精选专辑", "绘本馆", "经典故事", "温馨提示" })
            Assert.Contains(text, Screen.Shown);
        Assert.True(TestEnv.Wait(() => Device.WasAsked("hideSplash")));
        Screen.Tap("同意");
        Screen.WaitGone("温馨提示");

        // A second start after agreeing: the stored key keeps the dialog away, and no shown text
        // begins with the "[missing" marker.
        Start();
        Assert.DoesNotContain("温馨提示", Screen.Shown);
        Assert.DoesNotContain("[missing", Screen.Shown);
    }

    [Fact]
    public void DiscoveryOpensTheAudioItemsAlbumAndTheBookItemsDialog()
    {
        Start();
        Screen.Tap("月亮船");
        Screen.WaitFor("星星的眼睛");
        Assert.Contains("播放全部", Screen.Shown);
        TextScreen.Back();
        Screen.WaitGone("星星的眼睛");

        Screen.Tap("丑小鸭");
        Screen.WaitFor("取消");
        Assert.Contains("播放", Screen.Shown);
    }

    [Fact]
    public void BackOpensTheExitDialogWhichCancelsOrQuits()
    {
        Start();
        TextScreen.Back();
        Screen.WaitFor("确定退出");
        Screen.Tap("取消");
        Screen.WaitGone("确定退出");
        Assert.False(Application.HasQuit);

        TextScreen.Back();
        Screen.Tap("确定");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void TheParentGateOpensTheParentPageOnlyOnTheRightAnswerAndErasesTheLastDigit()
    {
        Start();
        Screen.Tap("[ic_log]");
        Screen.WaitFor("仅供家长确认");
        // The gate shows its multiplication as separate lines, with the two factors on the lines
        // just before and after the "X" line.
        var lines = Screen.Shown.Split('\n');
        var x = Array.IndexOf(lines, "X");
        // For factors 7 and 8 the answer is "56": the test taps 5, then the wrong digit 7, before
        // correcting it.
        var answer = (int.Parse(lines[x - 1]) * int.Parse(lines[x + 1])).ToString();
        // Converts the last character to its digit; '6' - '0' gives 6.
        var last = answer[answer.Length - 1] - '0';

        foreach (var digit in answer.Substring(0, answer.Length - 1)) Screen.Tap(digit.ToString());
        // Adding one modulo 10 always gives a different digit, so the answer is wrong; 9 becomes
        // 0.
        Screen.Tap(((last + 1) % 10).ToString());
        Screen.Tap("确定");
        Assert.Contains("仅供家长确认", Screen.Shown);

        // The erase icon removes only the wrong last digit, so tapping the right one completes the
        // answer.
        Screen.Tap("[ic_reput]");
        Screen.Tap(last.ToString());
        Screen.Tap("确定");
        Screen.WaitGone("仅供家长确认");
        Screen.WaitFor("点击登陆");
    }

    [Fact]
    public void TheMenuEntriesOpenTheirPagesAndMinesEntriesOpenTheirs()
    {
        Start();
        Screen.Tap("听故事");
        Screen.WaitFor("睡前故事");
        TextScreen.Back();
        Screen.Tap("绘本");
        Screen.WaitFor("动物绘本");
        TextScreen.Back();

        Screen.Tap("我的");
        foreach (var (icon, shown) in new[] { ("[ic_collect]", "我的收藏"), ("[ic_m_download]", "我的下载"), ("[ic_about]", "双语教育") })
        {
            Screen.Tap(icon);
            Screen.WaitFor(shown);
            TextScreen.Back();
            // Waits for the Mine page to return so the next icon is on screen before it is tapped.
            Screen.WaitFor("[ic_feedback]");
        }
        Screen.Tap("[ic_feedback]");
        Assert.True(Device.WasAsked("feedback"));
    }
}
