using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The app's singletons live for the whole run, so every test shares one fresh temp copy of the
// bundled database and one temp user folder, set before first use.
static class TestEnv
{
    // The content-service stand-in, on a free loopback port, with the app pointed at it.
    public static readonly ContentService.Server Service = ContentService.Server.Start(0);

    public static readonly string Root = Path.Combine(Path.GetTempPath(), "audiostory-tests-" + Guid.NewGuid().ToString("N"));

    static TestEnv()
    {
        Environment.SetEnvironmentVariable("AUDIO_API_HOST", Service.BaseUrl);
        var assets = Path.Combine(Root, "StreamingAssets");
        Directory.CreateDirectory(assets);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets", "data.db"), Path.Combine(assets, "data.db"));
        Application.streamingAssetsPath = assets;
        Application.persistentDataPath = Path.Combine(Root, "user");
        if (GameObject.Find("Loom") == null) new GameObject("Loom").AddComponent<Loom>();

        // The app's download loop is a foreground thread that never ends; the run must still end.
        var loop = typeof(DL.LoopDLUtil).GetField("_loopThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        ((Thread)loop.GetValue(DL.LoopDLUtil.GetInstance())).IsBackground = true;
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            try { Directory.Delete(Root, true); }
            catch (IOException) { }
        };
    }

    public static void Init() { }

    // A PCM WAV of the given length, as the audio device reads it.
    public static string Wav(string name, int ms)
    {
        Init();
        var path = Path.Combine(Root, name + ".wav");
        int rate = 8000, dataSize = rate * 2 * ms / 1000;
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(0x46464952); w.Write(36 + dataSize); w.Write(0x45564157);
            w.Write(0x20746d66); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(0x61746164); w.Write(dataSize); w.Write(new byte[dataSize]);
        }
        return path;
    }

    // What the app has logged so far (Player.log in the user folder): errors and exceptions that
    // the frame caught land here.
    public static string Log
    {
        get
        {
            var path = Path.Combine(Application.persistentDataPath, "Player.log");
            if (!File.Exists(path)) return "";
            // Shared for writing, so the app's threads can go on logging while it is read.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }
    }

    public static bool Wait(Func<bool> condition, double seconds = 10) => EngineLoop.RunUntil(condition, seconds);
}
