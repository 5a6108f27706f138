using UnityEngine;

//将画布的大小和屏幕大小相适配
public class ChangeScaleFactor : MonoBehaviour
{
    /// <summary>
    /// 画布的CanvasScaler组件
    /// </summary>
    private UnityEngine.UI.CanvasScaler cs;
    // Awake is called when the script instance is being loaded
    void Awake()
    {
        cs = GetComponent<UnityEngine.UI.CanvasScaler>();
        if(cs != null)
        {
            // Scales the UI by width alone against 1920: a 1280-wide screen gives 0.667, whatever
            // its height.
            cs.scaleFactor = Screen.width / 1920.0f;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
