/*
 * Bridges login calls to an Android Java class. A lazily created singleton holds the Java class
 * and a proxy adapter, and each login method calls a static Java method, passing that adapter. The
 * Java side answers through the adapter, which forwards to a callback object that raises the
 * singleton's success or failure events. _init must run before the login methods, and only
 * _checkLogState creates them on demand.
 */
using UnityEngine;

public class LogTool
{
    // 单例实现
    private LogTool() { }
    private static UnityEngine.Object obj = new UnityEngine.Object();
    private static LogTool _instance = null;
    /// <summary>
    /// Double-checked locking: the outer null test skips the lock once the instance exists. The
    /// inner test stops two threads that both passed the outer test from creating two instances.
    /// </summary>
    public static LogTool _getInstance()
    {
        if (_instance == null)
        {
            lock (obj)
            {
                if (_instance == null)
                {
                    _instance = new LogTool();
                }
            }
        }
        return _instance;
    }
    #region interface
    public interface ILogCallback
    {
        void onLogSuccess(string name, string cover);
        void onLogFailed(string data);
    }

    public class LogAdapter : AndroidJavaProxy
    {
        public readonly ILogCallback callback;
        /// <summary>
        /// The string passed to the base constructor names the Java interface this proxy
        /// implements. Java calls reach onLogSuccess and onLogFailed by method name.
        /// </summary>
        public LogAdapter(ILogCallback callback) : base("com.unity.android.helper.log.ILogCallback")
        {
            this.callback = callback;
        }

        void onLogFailed(string data)
        {
            if (callback != null)
            {
                callback.onLogFailed(data);
            }
        }

        void onLogSuccess(string name, string cover)
        {
            if (callback != null)
            {
                callback.onLogSuccess(name, cover);
            }
        }
    }

    /// <summary>
    /// Holds no state and sends each result to the singleton's events, so subscribers on LogTool
    /// get results without holding the adapter.
    /// </summary>
    public class _ILogCallback : ILogCallback
    {
        public void onLogFailed(string data)
        {
            if (LogTool._getInstance()._logFailed!=null)
            {
                LogTool._getInstance()._logFailed(data);
            }
        }

        public void onLogSuccess(string name, string cover)
        {
            if (LogTool._getInstance()._logSucess != null)
            {
                LogTool._getInstance()._logSucess(name, cover);
            }
        }
    }

    #endregion

    #region event
    public event System.Action<string, string> _logSucess;
    public event System.Action<string> _logFailed;

    #endregion

    #region function
    AndroidJavaClass _class;
    LogAdapter adapter;
    public void _init()
    {
        _class = new AndroidJavaClass("com.unity.android.helper.log.LogUtil");
        adapter = new LogAdapter(new _ILogCallback());

    }
    public void _logQQ()
    {
        _class.CallStatic("logQQ", adapter);
    }
    public void _logWeChat()
    {
        _class.CallStatic("logWeChat", adapter);
    }
    public void _logHuaWei()
    {
        _class.CallStatic("logHuaWei", adapter);
    }
    public void _logOut()
    {
        _class.CallStatic("logOut", adapter);
    }
    // 检查登录状态
    public void _checkLogState()
    {
        
        if (_class == null) {
            _init();
        }
        _class.CallStatic("checkLogState", adapter);
    }

    #endregion

}
