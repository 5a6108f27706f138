/*
 * Integration tests that fetch each service endpoint, then run the downloader and the audio player
 * against the files the service serves. Get handles every request: it waits for the request to
 * complete, requires status 200, passes the body through Utils._decrypt and deserializes it into
 * the app's own data classes. Download drives the shared LoopDLUtil and SqliteHelper singletons
 * and polls the database until the song reaches a final status. Each test sets up the singletons'
 * callbacks itself, so no test relies on state left by another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AudioManager;
using Bean;
using Common;
using Data;
using DL;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so TestEnv.Init runs before each one.
    /// </summary>
    public ServiceTests() => TestEnv.Init();

    /// <summary>
    /// Any failure (timeout, non-200 status) fails the test through Assert instead of returning
    /// null.
    /// </summary>
    static T Get<T>(string url)
    {
        var request = UnityWebRequest.Get(url);
        var done = false;
        request.SendWebRequest().completed += op => done = true;
        Assert.True(TestEnv.Wait(() => done));
        Assert.Equal(200, request.responseCode);
        return JsonConvert.DeserializeObject<T>(Utils._decrypt(System.Text.Encoding.UTF8.GetString(request.downloadHandler.data)));
    }

    /// <summary>
    /// Loads album a02's sheet and picks the song by id; First throws if no song has that id.
    /// </summary>
    static Song Song(string id) => Get<SongData>(BaseIP.SHEET_DATA + "a02").data.First(s => s.id == id);

    [Fact]
    public void EachEndpointDeserializesIntoTheAppsClasses()
    {
        var find = Get<FindData>(BaseIP.FINDER).data;
        Assert.Equal(4, find.Count);
        Assert.Contains(find.SelectMany(f => f.data), i => i.type == 2 && i.id == "a01");
        Assert.Contains(find.SelectMany(f => f.data), i => i.type == 3 && i.id == "pb01");

        var albums = Get<DataParser>(BaseIP.LISTEN).data.SelectMany(p => p.data).ToList();
        Assert.Equal("6", albums.Single(a => a.id == "a03").price);

        var page1 = Get<SongData>(BaseIP.SHEET_DATA + "a01&page=1&pageSize=12").data;
        var page2 = Get<SongData>(BaseIP.SHEET_DATA + "a01&page=2&pageSize=12").data;
        // The 15 songs of a01 split into 12 on page 1 and 3 on page 2.
        Assert.Equal(new[] { 12, 3 }, new[] { page1.Count, page2.Count });
        Assert.StartsWith(TestEnv.Service.BaseUrl, page1[0].url);

        Assert.Equal(new[] { "pbc1", "pbc2" }, Get<PBooks>(BaseIP.PBOOK).data.Select(b => b.id));
        Assert.Equal(new[] { "pb03", "pb04" }, Get<PBookItems>(BaseIP.SHEET_DATA + "pbc2").data.Select(b => b.id));

        Assert.Contains(Get<SongData>(BaseIP.SEARCH + "月亮").data, s => s.id == "s16");
        Assert.Empty(Get<SongData>(BaseIP.SEARCH + "xyz").data);
    }

    /// <summary>
    /// Assigning the callbacks replaces any earlier ones on the singleton. Every event is recorded
    /// whatever its id, but onStatus only receives events for this song.
    /// </summary>
    static List<string> Download(Song song, Action<string, int> onStatus = null)
    {
        var events = new List<string>();
        var loop = LoopDLUtil.GetInstance();
        loop._dlStatus = (id, status) =>
        {
            // The list is locked because callbacks can still add to it while the test reads it.
            lock (events) events.Add("status " + status);
            if (id == song.id) onStatus?.Invoke(id, status);
        };
        loop._dlProgress = (id, percent) => { lock (events) events.Add("percent " + percent); };
        song.dlStatus = Status.STATUS_WAITING;
        SqliteHelper.GetInstance().InsertDLAudioItem(song);
        loop._AddTask(song);
        // Polls the database, not the callbacks, for a final status, allowing up to 20 seconds.
        Assert.True(TestEnv.Wait(() =>
        {
            var s = SqliteHelper.GetInstance().GetDLStatus(song.id);
            return s == Status.STATUS_FINISHED || s == Status.STATUS_STOPPED || s == Status.STATUS_ERROR;
        }, 20));
        // This condition is never true, so the call only waits 0.3 seconds, letting late callbacks
        // land before the events are returned.
        TestEnv.Wait(() => false, 0.3);
        return events;
    }

    [Fact]
    public void ADownloadEndsAsTheServedFileWithItsStatusAndPercent()
    {
        var song = Song("s16");
        var events = Download(song);
        var db = SqliteHelper.GetInstance();
        Assert.Equal(Status.STATUS_FINISHED, db.GetDLStatus("s16"));
        Assert.Equal(100, db.GetDLPercent("s16"));
        var path = db.getDLPath("s16");
        Assert.StartsWith(Path.Combine(Application.persistentDataPath, "download/audio/"), path);
        // The saved file must match, byte for byte, a direct fetch of the same URL.
        Assert.Equal(new System.Net.WebClient().DownloadData(song.url), File.ReadAllBytes(path));
        Assert.Contains("status 1", events);
        Assert.Contains("percent 100", events);
        // The finished status must be the last status event, so no status may arrive after the
        // download finishes.
        Assert.Equal("status 3", events.Last(e => e.StartsWith("status")));
    }

    [Fact]
    public void AStoppedDownloadStaysStoppedAndAMissingOneFails()
    {
        var song = Song("s17");
        Download(song, (id, status) =>
        {
            // Stops the task from inside its own status callback as soon as the download starts.
            if (status == Status.STATUS_DOWNLOADING) LoopDLUtil.GetInstance()._StopTask(song);
        });
        Assert.Equal(Status.STATUS_STOPPED, SqliteHelper.GetInstance().GetDLStatus("s17"));

        // The server does not serve this URL, so the download must end in the error status.
        var missing = new Song("gone", "gone", url: TestEnv.Service.BaseUrl + "media/audio/gone.wav");
        Download(missing);
        Assert.Equal(Status.STATUS_ERROR, SqliteHelper.GetInstance().GetDLStatus("gone"));
    }

    [Fact]
    public void TheDevicePlaysAServedTrackAndThePlayerMovesOn()
    {
        // The loop below steps through the modes until the cycle mode is set, whatever mode an
        // earlier test left.
        var player = AudioPlayer.getInstance();
        while (player.getPlayerMode() != AudioPlayer.PLAYER_MODE_CYCLE) player.updatePlayerMode();
        var songs = Get<SongData>(BaseIP.SHEET_DATA + "a02&page=1&pageSize=12").data;
        var total = 0;
        Action<int, int> progress = (t, c) => total = t;
        player.OnProgressChanged += progress;
        player.setPlayList(songs);
        player.setPlayerIndex(0);
        try
        {
            Assert.True(TestEnv.Wait(() => total > 0));
            var wav = new System.Net.WebClient().DownloadData(songs[0].url);
            // Example: a 32044-byte file gives (32044 − 44) × 1000 / 16000 = 2000.
            Assert.Equal((wav.Length - 44) * 1000 / 16000, total);
            // Waits up to 15 seconds for the player to move on to the second song.
            Assert.True(TestEnv.Wait(() => player.getPlayingItem()?.id == songs[1].id, 15));
        }
        finally
        {
            // Removes the handler and stops playback so the singleton player carries nothing into
            // other tests.
            player.OnProgressChanged -= progress;
            player.stop();
        }
    }
}
