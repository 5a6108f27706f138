using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts loading ReadBookScene on a button click, counts a percentage up in txt, then shows the
/// panel.
/// </summary>
public class LoadSceneUIManager : MonoBehaviour
{
    AsyncOperation _async;
    int _currProgress;
    public Button btn;
    public Text txt;
    public GameObject panel;

    void Awake()
    {
        _currProgress = 0;
        btn.onClick.AddListener(delegate ()
        {
            _async = SceneManager.LoadSceneAsync("ReadBookScene", LoadSceneMode.Single);
            // The button waits while the load runs.
            btn.enabled = false;
        }
        );
        // The panel starts hidden. LoadScene shows it and enables the button once the counter
        // reaches 100.
        panel.SetActive(false);
    }

    void Start()
    {
        Debug.Log("111111111111111111111");
    }

    void Update()
    {
        LoadScene();
    }

    void LoadScene()
    {
        // Nothing to do until a click has started the load.
        if (_async == null)
        {
            return;
        }
        Debug.Log("22222222222222222222");
        int targetProgress;
        // Scene loading progress holds at 0.9 until activation, so 0.9 counts as loaded and the
        // counter is then run up to 100. The load moves on with the frames, so each frame shows
        // its progress and returns until then.
        if (_async.progress < 0.9f)
        {
            targetProgress = (int)(_async.progress * 100);
            txt.text = _currProgress.ToString();
            while (_currProgress < targetProgress)
            {
                ++_currProgress;
            }
            return;
        }
        targetProgress = 100;
        while (_currProgress < targetProgress)
        {
            ++_currProgress;
            txt.text = _currProgress.ToString();
        }
        panel.SetActive(true);
        btn.enabled = true;
    }
}
