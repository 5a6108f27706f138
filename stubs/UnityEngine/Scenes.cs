// Stand-in for Unity's SceneManagement: a real list of the loaded scenes' names and the active
// one. Scene contents are editor data and are not written, so loading a scene adds its name and
// nothing more. Loading has nothing to read, but as in Unity it moves on only with the frames: an
// operation stands at 0 until the next frame, then at 0.9 (where Unity waits for
// allowSceneActivation), and the scene is activated on the main thread. As in Unity, the last
// loaded scene cannot be unloaded, and the build's first scene is the player's start scene.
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

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            sceneBuildIndex == 0 ? LoadSceneAsync("Main", mode) : throw new System.ArgumentException("Scene " + sceneBuildIndex + " is not in the build");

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

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            if (sceneCount == 1)
            {
                Debug.LogError("Unloading the last loaded scene " + sceneName + ", is not supported.");
                return null;
            }
            return Later(() =>
            {
                loaded.Remove(sceneName);
                if (active == sceneName && loaded.Count > 0) active = loaded[0];
            });
        }

        static AsyncOperation Later(System.Action change)
        {
            var op = new AsyncOperation();
            void Activate()
            {
                op.loadProgress = 0.9f;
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
