/*
 * Gives lazy access to one component of type T. GetInstance first looks for an existing T in the
 * loaded scenes; if there is none, it builds a named GameObject carrying a new T and, while
 * playing, keeps it across scene loads. The static fields exist once per closed type T, so each
 * derived singleton has its own instance, lock and flag. After an instance of a type is destroyed,
 * GetInstance for that type returns null from then on.
 */
using System;
using UnityEngine;


namespace Evnero
{
    // Be aware this will not prevent a non singleton constructor
    //   such as `T myT = new T();`
    // To prevent that, add `protected T () {}` to your singleton class.

    /// <summary>
    /// 可以挂载到物体上的单例
    /// (创建为有名对象)
    /// 
    /// 目测创建单例的最佳方式，因为可以方便的在场景上拖动，也支持代码创建
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static bool IsInstantiated
        {
            get { return _instance != null; }
        }

        private static readonly System.Object _lock = new System.Object();
        private static T _instance;
        private static bool applicationIsQuitting = false;

        public static T GetInstance()
        {
            // The flag is never reset, so once any OnDestroy has run, this returns null for the
            // rest of the session.
            if (applicationIsQuitting)
                return null;

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        if (Application.isPlaying)
                        {
                            DontDestroyOnLoad(singleton);
                        }
                    }
                }

                return _instance;
            }
        }

        public void OnDestroy()
        {
            applicationIsQuitting = true;
        }
    }
}
