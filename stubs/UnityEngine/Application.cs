// Stand-in for Unity's Application, Debug and PlayerPrefs on a desktop player.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        static string persistent;

        /// <summary>
        /// Fixed here; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;

        // Beside the running program, where the build copies src/StreamingAssets.
        public static string streamingAssetsPath { get; set; } =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");

        // The user's own folder; tests point it at a temp folder.
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                    persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AudioStory");
                return persistent;
            }
            // Unity's persistentDataPath has no setter; this one also creates the folder it is
            // given.
            set
            {
                Directory.CreateDirectory(value);
                persistent = value;
            }
        }

        /// <summary>
        /// Settable here with a fixed default; Unity's is read-only and reflects the device's
        /// network.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool HasQuit { get; set; }
        public static event Action quitting;

        /// <summary>
        /// Records and prints the URL instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            lock (OpenedUrls) OpenedUrls.Add(url);
            Console.WriteLine("[open url] " + url);
        }

        // Ends the program: the player stops its loop when this is set.
        public static void Quit()
        {
            HasQuit = true;
            quitting?.Invoke();
        }
    }

    public static partial class Debug
    {
        static readonly object gate = new object();

        static void Write(string level, object message)
        {
            lock (gate)
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"),
                    DateTime.Now.ToString("HH:mm:ss.fff ") + level + " " + message + Environment.NewLine);
        }

        public static void Log(object message) => Write("I", message);
        public static void LogWarning(object message) => Write("W", message);
        public static void LogError(object message) => Write("E", message);
        public static void LogException(Exception e) => Write("X", e);
        public static void LogFormat(string format, params object[] args) => Write("I", string.Format(format, args));
    }

    // Typed keys kept in a file under persistentDataPath, so they survive a restart.
    public static partial class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values()
        {
            var file = FilePath();
            if (values == null || loadedFrom != file)
            {
                values = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
                    : new Dictionary<string, object>();
                loadedFrom = file;
            }
            return values;
        }

        static string FilePath() => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
                return Values().TryGetValue(key, out var v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : defaultValue;
        }

        /// <summary>
        /// Writes the file on every change; Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values()[key] = value;
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static bool HasKey(string key)
        {
            lock (gate) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Values().Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Values().Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (gate) File.WriteAllText(FilePath(), JsonConvert.SerializeObject(Values()));
        }
    }
}
