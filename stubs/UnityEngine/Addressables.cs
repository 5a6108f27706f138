// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets and
// UnityEngine.ResourceManagement.AsyncOperations). The content lies beside the running program in
// AddressableAssets/ (the build copies src/AddressableAssets there): a ScriptableObject's key is
// the file <key>.json, read as Unity's JsonUtility reads (public fields), with asset references
// written as Unity writes them ({"m_AssetGUID": key}) and art (sprites, textures, audio) named by a
// string and given as a blank placeholder. Prefabs are editor data and are not written: whoever
// builds them (a test) registers them under their key. Downloading a key copies its files into a
// cache under persistentDataPath from a worker thread started with the next frame,
// PercentComplete moving from 0 to 1; without a connection the download fails. Every
// handle completes on the main thread, through the frame loop, with its Status and Result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal class Operation
    {
        readonly List<Action> handlers = new List<Action>();
        public volatile AsyncOperationStatus status;
        public object result;
        public volatile float percent;
        public bool done;

        public void OnCompleted(Action handler)
        {
            lock (handlers)
                if (!done)
                {
                    handlers.Add(handler);
                    return;
                }
            handler();
        }

        // Runs on the main thread; a failing handler is logged, as Unity logs it.
        public void Finish(AsyncOperationStatus status, object result)
        {
            this.result = result;
            this.status = status;
            if (status == AsyncOperationStatus.Succeeded) percent = 1f;
            List<Action> run;
            lock (handlers)
            {
                done = true;
                run = handlers.ToList();
            }
            foreach (var h in run)
            {
                try { h(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public void FinishLater(Func<object> work) => EngineLoop.Post(() =>
        {
            object r = null;
            try { r = work(); }
            catch (Exception e) { Debug.LogException(e); }
            Finish(r != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed, r);
        });
    }

    public partial struct AsyncOperationHandle
    {
        internal Operation op;

        public AsyncOperationStatus Status => op.status;
        public float PercentComplete => op.percent;

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; op.OnCompleted(() => value(self)); }
            // Removing a handler does nothing in this stub, unlike Addressables, where -=
            // unsubscribes it; a handler added here still runs when the operation finishes.
            remove { }
        }
    }

    public partial struct AsyncOperationHandle<TObject>
    {
        internal Operation op;

        public AsyncOperationStatus Status => op.status;
        public TObject Result => op.result is TObject t ? t : default;
        public float PercentComplete => op.percent;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; op.OnCompleted(() => value(self)); }
            // As in the untyped handle, removing a handler does nothing in this stub, while
            // Addressables unsubscribes it.
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle { op = h.op };
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public partial class AssetReference
    {
        [SerializeField] internal string m_AssetGUID;

        public AssetReference(string guid) { m_AssetGUID = guid; }

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(this);

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) =>
            Addressables.InstantiateAsync(this, position, rotation, parent);
    }

    [Serializable]
    public partial class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public partial class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    [Serializable]
    public partial class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid) { }
    }

    public static partial class Addressables
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddressableAssets");
        static string Cache => Path.Combine(Application.persistentDataPath, "com.unity.addressables");

        static string KeyOf(object key) => key is AssetReference r ? r.m_AssetGUID : key?.ToString();

        // An asset built in the editor (a prefab) becomes loadable under its key; it leaves the
        // scene, as an asset is not part of one.
        public static void Register(string key, Object asset)
        {
            (asset as GameObject)?.MakeAsset();
            lock (assets) assets[key] = asset;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new Operation();
            op.FinishLater(() => Load(KeyOf(key), typeof(TObject)));
            return new AsyncOperationHandle<TObject> { op = op };
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var op = new Operation();
            op.FinishLater(() =>
            {
                if (!(Load(KeyOf(key), typeof(GameObject)) is GameObject prefab)) return null;
                var go = Object.Instantiate(prefab, position, rotation);
                go.transform.SetParent(parent);
                return go;
            });
            return new AsyncOperationHandle<GameObject> { op = op };
        }

        static Object Load(string key, Type type)
        {
            lock (assets)
            {
                if (key != null && assets.TryGetValue(key, out var known)) return type.IsInstanceOfType(known) ? known : null;
                Object asset = null;
                var file = Path.Combine(Root, key + ".json");
                if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file))
                    asset = (Object)JsonConvert.DeserializeObject(File.ReadAllText(file), type, Json);
                else if (Art(type))
                    asset = Placeholder(type, key);
                if (asset == null) return null;
                asset.name = key;
                return assets[key] = asset;
            }
        }

        static bool Art(Type type) => typeof(Sprite).IsAssignableFrom(type) || typeof(Texture).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type);

        static Object Placeholder(Type type, string name)
        {
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = name;
            if (art is Sprite s) s.texture = new Texture2D(1, 1) { name = name };
            return art;
        }

        // A key's files: <key>.json and everything under the folder <key>/; none means the key is
        // unknown.
        static List<string> FilesOf(string key)
        {
            var files = new List<string>();
            if (key == null) return files;
            var json = Path.Combine(Root, key + ".json");
            if (File.Exists(json)) files.Add(json);
            var dir = Path.Combine(Root, key);
            if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            return files;
        }

        static string Cached(string file) => Path.Combine(Cache, file.Substring(Root.Length).TrimStart(Path.DirectorySeparatorChar));

        static List<string> Missing(string key) =>
            FilesOf(key).Where(f => !File.Exists(Cached(f)) || new FileInfo(Cached(f)).Length != new FileInfo(f).Length).ToList();

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            var op = new Operation();
            var k = KeyOf(key);
            op.FinishLater(() => FilesOf(k).Count == 0 ? null : (object)Missing(k).Sum(f => new FileInfo(f).Length));
            return new AsyncOperationHandle<long> { op = op };
        }

        /// <summary>
        /// autoReleaseHandle is ignored in this stub. In Addressables, true releases the handle by
        /// itself once the download completes, and the handle is no longer valid after that.
        /// </summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            var op = new Operation();
            var k = KeyOf(key);
            var copier = new Thread(() =>
            {
                var ok = FilesOf(k).Count > 0;
                try
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable) throw new IOException("Unable to download " + k + ": no connection");
                    var missing = Missing(k);
                    long total = missing.Sum(f => new FileInfo(f).Length), done = 0;
                    var buffer = new byte[4096];
                    foreach (var f in missing)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Cached(f)));
                        using (var from = File.OpenRead(f))
                        using (var to = File.Create(Cached(f) + ".part"))
                            for (int n; (n = from.Read(buffer, 0, buffer.Length)) > 0;)
                            {
                                to.Write(buffer, 0, n);
                                done += n;
                                op.percent = (float)done / total;
                            }
                        if (File.Exists(Cached(f))) File.Delete(Cached(f));
                        File.Move(Cached(f) + ".part", Cached(f));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    ok = false;
                }
                if (ok) op.percent = 1f;
                EngineLoop.Post(() => op.Finish(ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed, null));
            }) { IsBackground = true };
            // The download starts with the next frame, as Unity's resource manager starts it.
            EngineLoop.Post(copier.Start);
            return new AsyncOperationHandle { op = op };
        }

        // Unity's object references (sprites, textures, audio) are written by name and become
        // blank placeholders; asset references are written as {"m_AssetGUID": key}.
        static readonly JsonSerializerSettings Json = new JsonSerializerSettings { Converters = { new ReferenceConverter() } };

        class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(AssetReference).IsAssignableFrom(t) || Art(t);

            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Null) return null;
                if (Art(t)) return Placeholder(t, (string)token);
                return Activator.CreateInstance(t, (string)token["m_AssetGUID"]);
            }

            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
