using Pay;
using UnityEngine;

/// <summary>
/// 支付工具，器材只是挂载在一个空物体上保证调用初始化和销毁方法
/// </summary>
public class PayUtil : MonoBehaviour
{
    /// <summary>
    /// The payment SDK lives as long as this object: started in Awake, released in OnDestroy.
    /// </summary>
    private void Awake()
    {
        PayTool.GetInstance()._initSDK();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void OnDestroy()
    {
        PayTool.GetInstance()._destroySDK();
    }
}
