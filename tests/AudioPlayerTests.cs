/*
 * Tests of the app's AudioPlayer singleton, played with playlists of generated clips. The
 * singleton outlives each test, so the constructor hooks Changed to record every playing-item
 * change as the song id, or none when nothing plays, and Dispose unhooks it and stops playback.
 * Mode steps the player mode round until the wanted one is set. Playlist builds songs whose urls
 * come from TestEnv.Wav for each id and a length in milliseconds. Playback moves on in other
 * threads and later frames, so checks poll with TestEnv.Wait rather than asserting at once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using AudioManager;
using Bean;
using UnityEngine;
using Xunit;

public class AudioPlayerTests : IDisposable
{
    readonly AudioPlayer player = AudioPlayer.getInstance();
    readonly List<string> changes = new List<string>();

    public AudioPlayerTests()
    {
        TestEnv.Init();
        player.OnPlayingItemChanged += Changed;
    }

    public void Dispose()
    {
        // Unhooked first, so the stop below and later tests do not write into this instance's
        // list.
        player.OnPlayingItemChanged -= Changed;
        player.stop();
    }

    void Changed(Song s)
    {
        // Locked because Changes may read the list while playback reports a change.
        lock (changes) changes.Add(s == null ? "none" : s.id);
    }

    string Changes()
    {
        lock (changes) return string.Join(",", changes);
    }

    void Mode(string mode)
    {
        while (player.getPlayerMode() != mode) player.updatePlayerMode();
    }

    void Playlist(int ms, params string[] ids)
    {
        var songs = new List<Song>();
        foreach (var id in ids) songs.Add(new Song(id, id, url: TestEnv.Wav(id, ms)));
        player.setPlayList(songs);
    }

    [Fact]
    public void APlaylistPlaysThroughTheDeviceInCycleMode()
    {
        Mode(AudioPlayer.PLAYER_MODE_CYCLE);
        Playlist(300, "p1", "p2");
        var progress = 0;
        player.OnProgressChanged += (total, current) => progress = total;

        player.setPlayerIndex(0);
        Assert.True(TestEnv.Wait(() => player.isPlaying()));
        // With 300 ms clips in cycle mode, p1 ends into p2, and p2 wraps back to p1.
        Assert.True(TestEnv.Wait(() => Changes() == "p1,p2,p1"));
        // The progress event's total is the clip length, 300.
        Assert.Equal(300, progress);
    }

    [Fact]
    public void WhatTheDeviceReportsReachesTheAppOnTheMainThread()
    {
        Mode(AudioPlayer.PLAYER_MODE_CYCLE);
        Playlist(300, "t1", "t2");
        var offMain = new List<string>();
        // Each handler records only calls made off the main thread, so an empty list shows that
        // both events arrived on it.
        Action<Song> item = s => { if (!EngineLoop.IsMainThread) lock (offMain) offMain.Add("item " + s?.id); };
        Action<bool> state = playing => { if (!EngineLoop.IsMainThread) lock (offMain) offMain.Add("state " + playing); };
        player.OnPlayingItemChanged += item;
        player.OnPlayStateChanged += state;
        try
        {
            player.setPlayerIndex(0);
            Assert.True(TestEnv.Wait(() => Changes() == "t1,t2,t1"));
        }
        finally
        {
            player.OnPlayingItemChanged -= item;
            player.OnPlayStateChanged -= state;
        }
        lock (offMain) Assert.Empty(offMain);
    }

    [Fact]
    public void NextAndPreviousFollowThePlayMode()
    {
        // Five-second clips, so no track ends by itself while these steps run.
        Playlist(5000, "m1", "m2", "m3");
        Mode(AudioPlayer.PLAYER_MODE_CYCLE);
        player.setPlayerIndex(0);
        // Previous from the first track wraps to the last in cycle mode.
        player.playPrevious(false);
        Assert.Equal("m3", player.getPlayingItem().id);
        player.playNext(false);
        Assert.Equal("m1", player.getPlayingItem().id);

        Mode(AudioPlayer.PLAYER_MODE_SINGLE);
        // In single mode playNext(false) keeps the same track, while true moves on and
        // playPrevious(true) moves back.
        player.playNext(false);
        Assert.Equal("m1", player.getPlayingItem().id);
        player.playNext(true);
        Assert.Equal("m2", player.getPlayingItem().id);
        player.playPrevious(true);
        Assert.Equal("m1", player.getPlayingItem().id);

        Mode(AudioPlayer.PLAYER_MODE_RANDOM);
        player.playNext(false);
        Assert.Contains(player.getPlayingItem().id, new[] { "m1", "m2", "m3" });

        player.stop();
        Assert.Null(player.getPlayingItem());
        Assert.EndsWith("none", Changes());
        Assert.False(player.isPlaying());
    }

    [Fact]
    public void AFinishedTrackInSingleModePlaysAgain()
    {
        Mode(AudioPlayer.PLAYER_MODE_SINGLE);
        Playlist(200, "s1", "s2");
        player.setPlayerIndex(0);
        // The 200 ms s1 ends and restarts twice, and s2 is never reached.
        Assert.True(TestEnv.Wait(() => Changes() == "s1,s1,s1"));
    }

    [Fact]
    public void TheSleepTimerStopsPlayback()
    {
        Mode(AudioPlayer.PLAYER_MODE_CYCLE);
        // A one-minute clip, so only the sleep timer can stop it within the wait.
        Playlist(60000, "z1");
        player.setPlayerIndex(0);
        Assert.True(TestEnv.Wait(() => player.isPlaying()));

        var sleep = SleepManager.getInstance();
        sleep.timers = 1;
        sleep.startTimer();
        var timer = (Timer)typeof(SleepManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sleep);
        // timers = 1 gives an interval of 60000 ms.
        Assert.Equal(60000, timer.Interval);
        timer.Interval = 100; // a minute is too long to wait for here

        Assert.True(TestEnv.Wait(() => !player.isPlaying() && player.getPlayingItem() == null));
        // The count is back to 0 once the timer has fired.
        Assert.Equal(0, sleep.timers);
    }
}
