/*
 * Sleep-timer singleton: the caller sets timers in minutes, and startTimer replaces any existing
 * timer with a new one. When the interval elapses, stopPlayer stops the timer, resets timers to 0
 * and stops AudioPlayer playback.
 */
using AudioManager;
using System.Timers;
using UnityEngine;

/// <summary>
/// 睡眠模式，定时结束音频
/// </summary>
public class SleepManager
{
    // 定时器
    private Timer timer=null;
    //睡眠时间
    public int timers { get; set; } // 单位分钟
    private SleepManager() { }
    private static UnityEngine.Object singleLock = new UnityEngine.Object();
    private static SleepManager _instance = null;
    public static SleepManager getInstance() {
        if (_instance==null) {
            lock (singleLock) {
                if (_instance==null)
                {
                    _instance = new SleepManager();
                }
            }
        }
        return _instance;
    }

    // 开启
    public void startTimer() {
        if (timer==null)
        {
            timer = new Timer();
        }
        else
        {
            stopTimer();
            timer = new Timer();
        }
        timer.Enabled = true;
        // Converts minutes to milliseconds: 30 minutes gives 30*60*1000 = 1,800,000 ms. Interval
        // must be greater than zero, so timers must be set above 0 before this call.
        timer.Interval = timers*60*1000;
        timer.Start(); //启动定时器
        timer.Elapsed += new System.Timers.ElapsedEventHandler(stopPlayer);

    }
    // 关闭
    public void stopTimer() {
        if (timer != null)
        {
            timer.Stop();
        }
        // Clearing the field makes the next startTimer build a fresh timer.
        timer = null;
    }

    /// <summary>
    /// 停止当前播放的音频
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void stopPlayer(object source, ElapsedEventArgs e)
    {
        stopTimer();
        timers = 0;
        AudioPlayer.getInstance().stop();
    }
}
