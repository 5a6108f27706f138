// Stand-in for Unity's SceneManagement: a real list of the loaded scenes' names and the active
// one. Scene contents are editor data and are not written, so loading a scene adds its name and
// nothing more. Loading has nothing to read, so an operation stands at 0.9 at once (where Unity
// waits for allowSceneActivation) and the scene is activated on the main thread in a later frame.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class AsyncOperation
    {
        internal float loadProgress;
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public partial struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static partial class SceneManager
    {
        // The player starts in the app's main scene.
        static readonly List<string> loaded = new List<string> { "Main" };
        static string active = "Main";

        public static int sceneCount
        {
            get { lock (loaded) return loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            lock (loaded) return new Scene(loaded[index]);
        }

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            lock (loaded)
            {
                if (!loaded.Contains(scene.name)) return false;
                active = scene.name;
                return true;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Later(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    loaded.Clear();
                    active = sceneName;
                }
                loaded.Add(sceneName);
            });

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) =>
            Later(() =>
            {
                loaded.Remove(sceneName);
                if (active == sceneName && loaded.Count > 0) active = loaded[0];
            });

        static AsyncOperation Later(System.Action change)
        {
            var op = new AsyncOperation { loadProgress = 0.9f };
            void Activate()
            {
                if (!op.allowSceneActivation)
                {
                    EngineLoop.Post(Activate);
                    return;
                }
                lock (loaded) change();
                op.Complete();
            }
            EngineLoop.Post(Activate);
            return op;
        }
    }
}
