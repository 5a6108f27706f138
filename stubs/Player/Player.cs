// Stand-in for the Unity player. It creates the main scene's objects (the scene file is editor
// data): the UIWidgets panel PageMain.Splash, BookData.Init with the book catalogue's key set as
// the Inspector would, and Loom; then it runs frames about 30 times a second and reads commands
// from standard input, one a line, printing the text screen after each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Unity.UIWidgets.engine;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Broadcasts = com.unity.android.helper.internet.UnityBroadcastHelper;

public static class Player
{
    const string Help = "commands: tap N | type N text | submit N | switch N | slide N value | pick N index | " +
                        "reorder N from to | scroll N end | back | network wifi|mobile|none | wait SECONDS | screen | quit";

    public static int Main(string[] args)
    {
        new GameObject("Loom").AddComponent<Loom>();
        var init = new GameObject("Init").AddComponent<BookData.Init>();
        init.bookStorageRef_ = new AssetReference("BookStorage");
        new GameObject("Splash").AddComponent<PageMain.Splash>();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Frames(1.0);
        Console.WriteLine(Help);
        Console.WriteLine(TextScreen.Print());
        while (!Application.HasQuit)
        {
            // Unlike the Unity player, which runs frames on its own, frames advance only here, one
            // per 33 ms spent waiting for input, and in Frames. While a command is running, no
            // frame is stepped.
            if (!lines.TryTake(out var line, 33))
            {
                if (lines.IsCompleted) break;
                EngineLoop.Step();
                continue;
            }
            if (string.IsNullOrWhiteSpace(line)) continue;
            try
            {
                if (!Run(line.Trim())) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
            if (Application.HasQuit) break;
            Frames(0.3);
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(TextScreen.Print());
        }
        Console.WriteLine("[quit]");
        Environment.Exit(0);
        return 0;
    }

    static void Frames(double seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end && !Application.HasQuit)
        {
            EngineLoop.Step();
            Thread.Sleep(33);
        }
    }

    static int N(string[] w, int i) => int.Parse(w[i], CultureInfo.InvariantCulture);

    static bool Run(string line)
    {
        var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "tap": TextScreen.Tap(N(w, 1)); break;
            case "type": TextScreen.Type(N(w, 1), w.Length > 2 ? line.Split(new[] { ' ' }, 3)[2] : ""); break;
            case "submit": TextScreen.Submit(N(w, 1)); break;
            case "switch": TextScreen.Switch(N(w, 1)); break;
            case "slide": TextScreen.Slide(N(w, 1), double.Parse(w[2], CultureInfo.InvariantCulture)); break;
            case "pick": TextScreen.Pick(N(w, 1), N(w, 2)); break;
            case "reorder": TextScreen.Reorder(N(w, 1), N(w, 2), N(w, 3)); break;
            case "scroll": TextScreen.ScrollEnd(N(w, 1)); break;
            case "back": TextScreen.Back(); break;
            case "network": Network(w[1]); break;
            case "wait": Frames(double.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "screen": break;
            case "quit": return false;
            default: Console.WriteLine(Help); break;
        }
        return true;
    }

    // The device's connectivity changes, and the system says so to the registered receivers.
    static void Network(string kind)
    {
        // Unity's Application.internetReachability is read-only and reports the device's state.
        // Here the command sets the value the app reads next.
        Application.internetReachability = kind == "none" ? NetworkReachability.NotReachable
            : kind == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork
            : NetworkReachability.ReachableViaLocalAreaNetwork;
        Broadcasts.SendBroadcast("android.net.conn.CONNECTIVITY_CHANGE", new Dictionary<string, string> { { "type", kind } });
    }
}
