// Stand-in for the app's Android helper com.unity.android.helper.player.AudioPlayer (the device's
// media player). It makes no sound: play reads the file or URL (else onError), takes the duration
// from the WAV header, and from its own thread reports onPlayerStateChanged, onProgress(totalMs,
// currentMs) about twice a second and onCompleted at the end, through the app's proxy. Like a
// device's media cache, what it fetches from an http address is kept in
// persistentDataPath/download/cache/ (named by the URL's file name) and played from there next time.
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace com.unity.android.helper.player
{
    public class AudioPlayer
    {
        readonly object gate = new object();
        AndroidJavaProxy listener;
        int generation;
        bool playing;
        int totalMs, positionMs;

        public void setListener(AndroidJavaProxy listener) => this.listener = listener;

        public void play(string url)
        {
            int mine;
            lock (gate)
            {
                mine = ++generation;
                playing = false;
                positionMs = 0;
            }
            new Thread(() => Run(url, mine)) { IsBackground = true, Name = "audio device" }.Start();
        }

        static readonly object cacheGate = new object();

        static byte[] Read(string url)
        {
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                var cached = Path.Combine(Application.persistentDataPath, "download/cache", Path.GetFileName(new Uri(url).LocalPath));
                lock (cacheGate)
                    if (File.Exists(cached)) return File.ReadAllBytes(cached);
                byte[] data;
                using (var client = new WebClient()) data = client.DownloadData(url);
                lock (cacheGate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cached));
                    File.WriteAllBytes(cached, data);
                }
                return data;
            }
            return File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
        }

        // Duration of a PCM WAV: the data chunk's size over the format chunk's byte rate.
        static int DurationMs(byte[] wav)
        {
            if (wav.Length < 44 || BitConverter.ToInt32(wav, 0) != 0x46464952) throw new InvalidDataException("not a WAV file");
            int byteRate = 0;
            for (int pos = 12; pos + 8 <= wav.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                var size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, pos + 16);
                if (id == "data" && byteRate > 0) return (int)(size * 1000L / byteRate);
                pos += 8 + size + (size & 1);
            }
            throw new InvalidDataException("no data chunk");
        }

        bool Current(int mine)
        {
            lock (gate) return generation == mine;
        }

        // What the app's listener throws is logged; the device plays on.
        void Notify(string method, params object[] args)
        {
            try { listener?.Invoke(method, args); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void Run(string url, int mine)
        {
            int total;
            try { total = DurationMs(Read(url)); }
            catch (Exception)
            {
                if (Current(mine)) Notify("onError");
                return;
            }
            lock (gate)
            {
                if (generation != mine) return;
                totalMs = total;
                playing = true;
            }
            Notify("onPlayerStateChanged", true);
            var lastReport = -1000;
            var tick = DateTime.UtcNow;
            while (true)
            {
                Thread.Sleep(50);
                int now;
                bool ended;
                lock (gate)
                {
                    if (generation != mine) return;
                    var elapsed = (int)(DateTime.UtcNow - tick).TotalMilliseconds;
                    tick = DateTime.UtcNow;
                    if (playing) positionMs = Math.Min(totalMs, positionMs + elapsed);
                    now = positionMs;
                    ended = playing && positionMs >= totalMs;
                    if (ended) playing = false;
                }
                if (ended || Math.Abs(now - lastReport) >= 500)
                {
                    lastReport = now;
                    Notify("onProgress", total, now);
                }
                if (ended)
                {
                    Notify("onPlayerStateChanged", false);
                    Notify("onCompleted");
                    return;
                }
            }
        }

        void SetPlaying(bool value)
        {
            lock (gate)
            {
                if (playing == value || totalMs == 0) return;
                playing = value;
            }
            Notify("onPlayerStateChanged", value);
        }

        public void pause() => SetPlaying(false);

        public void resume() => SetPlaying(true);

        public void stop()
        {
            bool was;
            lock (gate)
            {
                generation++;
                was = playing;
                playing = false;
                totalMs = positionMs = 0;
            }
            if (was) Notify("onPlayerStateChanged", false);
        }

        public void seekTo(int position)
        {
            lock (gate) positionMs = Math.Max(0, Math.Min(totalMs, position));
        }

        public bool isPlaying()
        {
            lock (gate) return playing;
        }

        public void release() => stop();
    }
}
