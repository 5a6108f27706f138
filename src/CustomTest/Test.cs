/*
 * Loads a BookStorageAsset through an addressable reference when the component starts. It logs the
 * load status and, on success, the number of entries in its data list. The reference is assigned
 * in the Inspector and is also returned by a getter.
 */
using Evnero;
using Evnero.Book;
using Search;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace CustomTest
{
    /// <summary>
    /// 测试用的不需要重构
    /// </summary>
    public class Test : MonoBehaviour
    {
        public AssetReference bookStorageRef_;

        // Start is called before the first frame update
        void Start()
        {

            AsyncOperationHandle<BookStorageAsset> asyncOperationHandle = bookStorageRef_.LoadAssetAsync<BookStorageAsset>();
            // The callback runs once the asynchronous load finishes. obj.Result is read only after
            // a Succeeded status, because a failed load gives no usable asset.
            asyncOperationHandle.Completed += (AsyncOperationHandle<BookStorageAsset> obj) =>
            {
                Debug.LogError("status-->" + Convert.ToString(obj.Status));
                if (obj.Status == AsyncOperationStatus.Succeeded)
                {
                    Debug.LogError("count-->" + Convert.ToString(obj.Result.dataList_.Count));
                }
                else
                {
                    Debug.LogError("BookStorageAsset 获取失败,应弹出界面重新获取");
                }
            };

        }

        // Update is called once per frame
        void Update()
        {

        }

        public AssetReference GetBookStorageRef()
        {
            return bookStorageRef_;
        }
    }
}
