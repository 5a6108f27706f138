// Stand-in for Unity's Android bridge. A Java class name is looked up as the C# class of the
// same full name (the app's Java helpers are stood in for under Android/), and members are
// called by name, as JNI would. A proxy's Invoke calls the C# proxy's method of that name,
// private ones included.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        internal readonly Type type;
        internal readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            instance = Activator.CreateInstance(type, Unwrap(args));
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        internal static Type FindClass(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(className);
                if (t != null) return t;
            }
            throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        // As in Unity, each element of args is one Java argument: a typed array (string[]) handed
        // alone to params object[] becomes args itself, its elements separate arguments; a Java
        // array argument is passed as new object[] { array }.
        static object[] Unwrap(object[] args) =>
            (args ?? new object[0]).Select(a => a is AndroidJavaObject o && !(a is AndroidJavaClass) ? o.instance : a).ToArray();

        static object Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
                return new AndroidJavaObject(value.GetType(), value);
            if (value == null || typeof(T).IsInstanceOfType(value)) return value;
            return Convert.ChangeType(value, typeof(T));
        }

        object Invoke(bool isStatic, string methodName, object[] args)
        {
            args = Unwrap(args);
            var m = type.GetMethods(Any | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
            try { return m.Invoke(isStatic ? null : instance, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public void Call(string methodName, params object[] args) => Invoke(false, methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Wrap<T>(Invoke(false, methodName, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(true, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Wrap<T>(Invoke(true, methodName, args));

        public T GetStatic<T>(string fieldName)
        {
            var f = type.GetField(fieldName, Any | BindingFlags.Static);
            var value = f != null ? f.GetValue(null) : type.GetProperty(fieldName, Any | BindingFlags.Static).GetValue(null);
            return (T)Wrap<T>(value);
        }

        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }
    }

    public partial class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }

        public virtual object Invoke(string methodName, object[] args)
        {
            var m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("No such proxy method: " + javaInterfaceName + "." + methodName);
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }
}
