/*
 * Shifts each listed object vertically on screen to suit the screen height. While cameraChange is
 * on, it pins the objects to those screen points every frame so they stay in place as the camera
 * moves. Start records each object's adjusted point by name for Update to reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class TexAdaptiveScreen : MonoBehaviour
{
    [CustomLabelAttribute("需要适配屏幕的物体")]
    public GameObject[] adapObj;
    [CustomLabelAttribute("摄像机是否正在移动")]
    public bool cameraChange;
    
    private Dictionary<string, Vector2> screenPointByName = new Dictionary<string, Vector2>();
    Vector3 adapObjWorldPoint;
    Vector2 adapObjScreenPoint;
    float screenSize;
    Vector2 adapObjPoint;
    float textureHeight;
    float textureScale;//纹理缩放值
    void Start()
    {
        for (int i = 0; i < adapObj.Length ; i++)
        {
            adapObjScreenPoint = Camera.main.WorldToScreenPoint(adapObj[i].transform.position);
            // Example on a 960-pixel screen: difference is 60, so a point at y 700 (upper half)
            // moves to 640 and one at y 200 moves to 260.
            float difference = (1080-Screen.height)/2f;
            adapObjPoint.x = adapObjScreenPoint.x;

            if (adapObjScreenPoint.y>Screen.height*0.5f)
            {
                adapObjPoint.y = adapObjScreenPoint.y - difference;
            }
            else
            {
                adapObjPoint.y = adapObjScreenPoint.y + difference;
            }
            adapObjWorldPoint = Camera.main.ScreenToWorldPoint(adapObjPoint);
            adapObj[i].transform.position = new Vector3(adapObjWorldPoint.x, adapObjWorldPoint.y, 0);
            // Add throws if two objects share a name.
            screenPointByName.Add(adapObj[i].name, adapObjPoint);
        }
        
    }

    void Update()
    {
        if (cameraChange)
        {
            for (int i = 0; i < adapObj.Length; i++)
            {
                Vector2 adapObjWillPoint;
                // An unknown name leaves the zero vector.
                screenPointByName.TryGetValue(adapObj[i].name, out adapObjWillPoint);
                adapObjWorldPoint = Camera.main.ScreenToWorldPoint(adapObjWillPoint);
                adapObj[i].transform.position = new Vector3(adapObjWorldPoint.x, adapObjWorldPoint.y, 0);
            }
                
        }
    }

    //点击指定屏幕物体
    public void changeCamera()
    {
        if (cameraChange)
        {
            cameraChange = false;
            return;
        }
        if (!cameraChange)
        {
            cameraChange = true;
        }
    }
}
