/*
 * Holds shared book settings, enums for flip and slide modes, and a helper that sends a named
 * message to a clicked button.
 */
using UnityEngine;

public class SystemDefine
{
    //翻页等待时间
    public static float FlipWaitTime = 0.01f;

    //翻页动作类型
    public enum FlipBookType
    {
        //只能通过按钮翻页
        OnlyBtnFlipBook,
        //通过滑动和按钮都能翻页
        BtnAndSlide

    }

    //滑动模式
    public enum MouseSlideType
    {
        //左右翻页
        LeftAndRightFlip,
        //上下翻页
        TopAndBottomFlip,
        //任意位置都可以滑动(不翻页)
        AllAroundNotFlip,
        //只能点击（不翻页）
        OnlyClick
    }

    public static Texture2D loadInterface;//使用过渡界面纹理

    public static void ExecuteMethod(string str)
    {
        // GetMouseButtonDown is true only in the frame of the press, so this must be called every
        // frame to catch clicks.
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("鼠标事件响应成功，执行方法  " + str);
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The mask selects only the physics layer named UI, for hits within 1000 units.
            LayerMask mask = 1 << LayerMask.NameToLayer("UI");
            if (Physics.Raycast(ray, out hit, 1000, mask))
            {
                Debug.Log("射线检测成功，执行方法  " + hit.collider.gameObject.name);
                if (hit.collider.gameObject.tag == "Button")
                {
                    Debug.Log("Button响应成功，执行方法  " + str);
                    hit.collider.gameObject.SendMessage(str);
                }
            }
        }
    }

}
