// Stand-in for more of Unity's object model: Instantiate (a copy of an object with its children,
// its components' serialized fields copied and references into the original pointed at the copy,
// Awake running once the copy is whole), the rule that a component of an inactive object wakes
// (Awake, OnEnable) when the object becomes active, assets kept out of the scene, finds by type,
// tags, SendMessage, GetComponentInParent, ScriptableObject, a few Transform members,
// Application.isPlaying and Debug's format forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Copy(original);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) t.position = position;
            return (T)copy;
        }

        static Object Copy(Object original)
        {
            if (original is GameObject go) return GameObject.CopyTree(go)[go];
            if (original is Component c) return GameObject.CopyTree(c.gameObject)[c];
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType<Object>().Where(type.IsInstanceOfType).ToArray();
    }

    public partial class GameObject
    {
        public string tag
        {
            get => transform.tag;
            set => transform.tag = value;
        }

        // Unity's rule: a component of an object that is not active in the hierarchy gets Awake
        // (then OnEnable) only when the object becomes active.
        internal void Wake(MonoBehaviour mb)
        {
            if (!activeInHierarchy)
            {
                mb.asleep = true;
                return;
            }
            mb.asleep = false;
            mb.SendMessageIfPresent("Awake");
            if (mb.enabled) mb.SendMessageIfPresent("OnEnable");
        }

        // On activation: this object's sleeping components get Awake (SetActive then sends
        // OnEnable), its children's get Awake and OnEnable.
        internal void WakeAsleep()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().Where(m => m.asleep).ToList())
            {
                mb.asleep = false;
                mb.SendMessageIfPresent("Awake");
            }
            foreach (var child in transform.Children().ToList())
            {
                foreach (var mb in child.gameObject.components.OfType<MonoBehaviour>().Where(m => m.asleep).ToList())
                    child.gameObject.Wake(mb);
                if (child.gameObject.activeInHierarchy) child.gameObject.WakeAsleep();
            }
        }

        public void SendMessage(string methodName)
        {
            foreach (var b in components.OfType<Behaviour>().ToList()) b.SendMessageIfPresent(methodName);
        }

        // An asset (a prefab) is not part of the scene: finds skip it and the frame loop leaves it.
        internal void MakeAsset()
        {
            lock (all) all.Remove(this);
            foreach (var mb in components.OfType<MonoBehaviour>()) EngineLoop.Unregister(mb);
            foreach (var child in transform.Children()) child.gameObject.MakeAsset();
        }

        // Copies the object and its children; returns each original object and component mapped
        // to its copy.
        internal static Dictionary<Object, Object> CopyTree(GameObject root)
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            CopyObjects(root, null, map, made);
            made[0].name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform t && t == t.gameObject.transform)).ToList())
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            foreach (var go in made)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    go.Wake(mb);
            return map;
        }

        static void CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name) { activeSelf_ = src.activeSelf_ };
            go.tag = src.tag;
            go.transform.SetParent(parent);
            go.transform.position = src.transform.position;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            go.transform.eulerAngles = src.transform.eulerAngles;
            map[src] = go;
            map[src.transform] = go.transform;
            made.Add(go);
            foreach (var c in src.components.Where(c => c != src.transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) EngineLoop.Register(mb);
                map[c] = copy;
            }
            foreach (var child in src.transform.Children().ToList()) CopyObjects(child.gameObject, go.transform, map, made);
        }

        static readonly Type[] bookkeeping = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };

        // As Unity serializes: the app's public and [SerializeField] fields, all of a stand-in
        // component's state; [NonSerialized] and readonly fields keep what the constructor gave.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null; t = t.BaseType)
            {
                if (bookkeeping.Contains(t)) continue;
                var engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when v.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
                case Events.UnityEventBase _:
                    return Activator.CreateInstance(v.GetType());
                default:
                    return v;
            }
        }
    }

    public partial class GameObject
    {
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public partial class Transform
    {
        internal Vector3 eulerAngles { get; set; }

        public void SetParent(Transform p, bool worldPositionStays) => SetParent(p);

        public void Rotate(Vector3 eulers) => eulerAngles += eulers;

        public Vector3 TransformPoint(Vector3 p) => position + new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
    }

    public partial class MonoBehaviour
    {
        internal bool asleep;
    }

    public static partial class EngineLoop
    {
        internal static void Unregister(MonoBehaviour mb)
        {
            lock (behaviours) behaviours.Remove(mb);
        }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = typeof(T).Name;
            return so;
        }
    }

    public static partial class Application
    {
        public static bool isPlaying => true;
    }

    public static partial class Debug
    {
        public static void LogErrorFormat(string format, params object[] args) => Write("E", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("W", string.Format(format, args));
    }
}
