/*
 * Singleton that keeps a toggle flag and a counter starting at 1, and passes the counter to the
 * current Android activity after each toggle.
 */
using UnityEngine;

public class Quit
{
    private Quit() { }
    private static UnityEngine.Object _obj = new UnityEngine.Object();
    private static Quit _instance = null;
    public static Quit _getInstance()
    {
        if (_instance == null)
        {
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new Quit();
                }
            }
        }
        return _instance;
    }

    bool _isActive;
    int _count = 1;
    /// <summary>
    /// Each call flips _isActive and moves _count with it. From the start, the first call gives
    /// true and 2, the second gives false and 1, so _count stays at 1 or 2.
    /// </summary>
    public void _setActive()
    {
        _isActive = !_isActive;
        if (_isActive)
        {
            _count += 1;
        }
        else
        {
            _count -= 1;
        }
        _updateState();
    }
    public bool _IsActive()
    {
        return _isActive;
    }

    void _updateState() {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.CallStatic("setIsActive",_count);
        }
    }
  

}
