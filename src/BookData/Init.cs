/*
 * Initialises the pay SDK in Awake and the log tool in Start, then loads the BookStorageAsset
 * through Addressables without blocking. When the load succeeds, its dataList_ becomes
 * BookHolder's data. When it fails, only an error is logged. Until the completion callback runs,
 * BookHolder lookups return null. The pay SDK is destroyed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Evnero.Book;
using Pay;

namespace BookData
{
    public class Init : MonoBehaviour
    {
        public AssetReference bookStorageRef_;


        void Awake()
        {
            PayTool.GetInstance()._initSDK();
        }

        // Start is called before the first frame update
        void Start()
        {
            LogTool._getInstance()._init();

            _getBookData();
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnDestroy()
        {
            PayTool.GetInstance()._destroySDK();
        }

        public AssetReference GetBookStorageRef()
        {
            return bookStorageRef_;
        }

        private void _getBookData()
        {
            Debug.LogError("BookStorageAsset 开始获取");
            var handle = bookStorageRef_.LoadAssetAsync<BookStorageAsset>();

            handle.Completed +=
                obj =>
                {
                    if (obj.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                    {
                        // Replaces BookHolder's whole list with the asset's list, so lookups made
                        // before this point saw no books.
                        BookHolder.getInstance()._Data = obj.Result.dataList_;

                        Debug.LogError("BookStorageAsset 获取成功");
                    }
                    else
                    {
                        // A failed load leaves BookHolder's data as it was, normally null.
                        Debug.LogError("BookStorageAsset 获取失败,应弹出界面重新获取");
                    }
                };
        }
    }
}
