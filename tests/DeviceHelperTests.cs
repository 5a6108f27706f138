/*
 * Drives the device-facing helpers for billing, sign-in, the network monitor and the quit counter.
 * Each helper's report to the Android side is checked through Device.Calls and Device.WasAsked.
 * The network test toggles the 4G reminder preference and posts connectivity broadcasts. It counts
 * toasts before and after each broadcast, so monitors started by other tests do not skew the
 * result. Device.Calls is shared by every test, so the quit test clears it before asserting an
 * exact sequence.
 */
using System.Collections.Generic;
using System.Linq;

using Device = com.unity.android.helper.Device;
using Broadcasts = com.unity.android.helper.internet.UnityBroadcastHelper;
using Common;
using Internet;
using Pay;
using UnityEngine;
using Xunit;

public class DeviceHelperTests
{
    public DeviceHelperTests() => TestEnv.Init();

    [Fact]
    public void BillingAnswersNotPaidAndNotSubscribed()
    {
        var pay = PayTool.GetInstance();
        pay._initSDK();
        Assert.False(pay._isHavePayed("album-1"));
        Assert.False(pay._isSubscribedState());
        // Asking for a monthly subscription does not by itself switch the subscribed state on.
        pay._subscribed(PayTool.PRODUCT_SUBSCRIBE_MONTH);
        Assert.False(pay._isSubscribedState());
    }

    [Fact]
    public void SigningInAndOutRaiseTheEvents()
    {
        var log = LogTool._getInstance();
        string signedIn = null, failed = null;
        log._logSucess += (name, cover) => signedIn = name;
        log._logFailed += data => failed = data;

        // Checking before any sign-in reports a failure through _logFailed.
        log._checkLogState();
        Assert.NotNull(failed);
        log._logWeChat();
        // A successful sign-in reports the OS user name as the signed-in name.
        Assert.Equal(System.Environment.UserName, signedIn);
        failed = null;
        log._logOut();
        Assert.NotNull(failed);
    }

    [Fact]
    public void AConnectivityChangeShowsTheNetworkTypeOnlyWhileTheReminderIsOn()
    {
        var monitor = new IntentMontior();
        monitor.start();
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        var extras = new Dictionary<string, string> { { "type", "mobile" } };
        // The expected toast is built from the same network-type helper, so the test does not
        // hard-code the type's text.
        var toast = "toast " + Utils.getNetWorkType();

        PlayerPrefs.SetInt(Constants.KEY_4G_TIP, 0);
        Broadcasts.SendBroadcast("android.net.conn.CONNECTIVITY_CHANGE", extras);
        Assert.False(Device.WasAsked(toast));

        PlayerPrefs.SetInt(Constants.KEY_4G_TIP, 1);
        Broadcasts.SendBroadcast("android.net.conn.CONNECTIVITY_CHANGE", extras);
        Assert.True(Device.WasAsked(toast));

        // Stopped, the monitor shows nothing more (any other monitor still does); started again,
        // it shows the type once more.
        monitor.stop();
        var others = Toasts(toast, extras);
        monitor.start();
        Assert.Equal(others + 1, Toasts(toast, extras));
        // Restores the LAN reachability that the other tests run with.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    // How many toasts one connectivity change shows.
    static int Toasts(string toast, Dictionary<string, string> extras)
    {
        // Reads under the lock on Device.Calls, as the other readers of that list in these tests
        // do.
        int Count() { lock (Device.Calls) return Device.Calls.Count(c => c == toast); }
        var before = Count();
        Broadcasts.SendBroadcast("android.net.conn.CONNECTIVITY_CHANGE", extras);
        // Taking the difference leaves out toasts recorded earlier, so only this broadcast's
        // toasts are counted.
        return Count() - before;
    }

    [Fact]
    public void QuitSendsTheActiveCountToTheActivity()
    {
        Device.Calls.Clear();
        Quit._getInstance()._setActive();
        Quit._getInstance()._setActive();
        // The second _setActive reports one fewer than the first, so the count arrives in the
        // order 2 then 1.
        Assert.Equal(new[] { "setIsActive 2", "setIsActive 1" }, Device.Calls);
    }
}
