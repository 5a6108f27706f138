/*
 * Sets the camera's orthographic size so that a background of initWidth by initHeight pixels fills
 * the screen without empty borders. The result goes to any Camera or CinemachineVirtualCamera on
 * the same object. Start caches both components before the first DoAdjustLogic call, so a later
 * call only reaches the components found then.
 */
using Cinemachine;
using UnityEngine;
using Evnero.Book;

/// <summary>
/// 屏幕适配，环绕基准为 初始高度计算，1920*1080的摄像机ortographicSize为5.4
/// </summary>
[ExecuteAlways]
public class CameraAdaptor2D : MonoBehaviour
{
    private float initOrthoSize;                //环绕锚点，在屏幕高度固定时的正交摄像机尺寸
    public float initWidth;                     //初始化宽度，初始宽比当前宽小时增加正交尺寸，初始宽比当前宽大时按照高度显示
    public float initHeight;                    //初始化高度。按照初始高度与环绕锚点的关联性得到的开始正交摄像机尺寸
    private float factOrthoSize;                //实际正交摄像机尺寸
    private float factWidth;                    //当前屏幕宽度
    private float factHeight;                   //当前屏幕高度
    private bool forceAdjust_;                  //强制进行调整

    private Camera cameraComponent;                            //摄像机组件
    private CinemachineVirtualCamera virtualCameraComponent;   //虚拟摄像机组件

    // Start is called before the first frame update
    void Start()
    {
        cameraComponent = gameObject.GetComponent<Camera>();
        virtualCameraComponent = gameObject.GetComponent<CinemachineVirtualCamera>();
        DoAdjustLogic();
    }

    public void ForceAdjust()
    {
        forceAdjust_ = true;
    }

    public void DoAdjustLogic()
    {
        // Converts the pixel height to a half-height in world units: initHeight 1080 gives 1080 /
        // 100 / 2 = 5.4.
        initOrthoSize = initHeight / 100.0f / 2.0f;
        //因为背景的尺寸可以是任意宽高比，为了防止背景显示出镜头外面的空白，需要动态调整摄像机的正交大小。
        // 计算初始摄像机正交大小
        float initWidthHeightRatio = initWidth / initHeight;//取得图片宽高比
        factWidth = Screen.width;
        factHeight = Screen.height;
        float screenWidthHeightRatio = factWidth / factHeight;//取得现在屏幕宽高比
        // 判断当前屏幕宽高比是否小于图片宽高比
        if (screenWidthHeightRatio < initWidthHeightRatio)
        {
            // 如果当前屏幕宽高比小于图片宽高比，直接使用图片的高度计算摄像机宽高
            factOrthoSize = initOrthoSize;
        }
        else
        {
            // 如果当前屏幕宽高比不小于图片宽高比，使用宽度计算摄像机宽高
            factOrthoSize = initOrthoSize * (initWidth / initHeight) / screenWidthHeightRatio;
        }

        if (cameraComponent != null)
        {
            cameraComponent.orthographicSize = factOrthoSize;
        }
        if (virtualCameraComponent != null)
        {
            virtualCameraComponent.m_Lens.OrthographicSize = factOrthoSize;
        }

        // With ExecuteAlways, Start also runs in the editor, so the book manager is only told the
        // size in play mode.
        if (Application.isPlaying)
        {
            BookManager.GetInstance().SetSceneOrthographicSize(factOrthoSize);
        }
    }
}
