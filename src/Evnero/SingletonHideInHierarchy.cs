/*
 * Creates one T lazily through its parameterless constructor, with no GameObject, using a
 * double-checked lock. The outer test skips locking once the instance exists, and the inner test
 * stops two threads that both passed it from building two.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Evnero
{
    /// <summary>
    /// 
    /// 不挂载到物体上的单例
    /// (创建无名对象)
    /// 
    /// 当不想做成物体了 那么也可以这么做
    /// 
    /// 它和挂载的区别是  只会创建一次单例很重要  但是在场景中并不会创建物体
    /// </summary>
    public class SingletonHideInHierarchy<T> where T : class, new()
    {
        private static T instance_;
        private static readonly System.Object syslock = new object();
        public static T GetInstance()
        {
            if (instance_ == null)
                lock (syslock)
                {
                    if (instance_ == null)
                        instance_ = new T();
                }
            return instance_;
        }
    }
}
