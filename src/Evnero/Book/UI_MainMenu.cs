/*
 * Builds the main menu's list of book shortcuts from an addressable BookStorageAsset while a
 * loading image spins. Start begins an async load of bookStorageRef_. On success, the completion
 * callback calls initBookStorageUIShow, which clones the shortcut template once per entry in
 * dataList_ under bookShortcutRoot_, and then hides the spinner. Update rotates imgLoading_ each
 * frame while showLoadingRotate_ is true, so on a failed load the spinner keeps turning and only a
 * log message is written.
 */
using System;
using PictureBook;
using UnityEngine.UI;
using UnityEngine;

namespace Evnero.Book
{
    public class UI_MainMenu : MonoBehaviour
    {
        public UnityEngine.AddressableAssets.AssetReference bookStorageRef_;
        public UI_BookShortcut bookShortcutObj_;
        public Transform bookShortcutRoot_;
        public Image imgLoading_;
        /// <summary>
        /// Euler step applied every frame, so the spinner turns one degree around Z per frame and
        /// its speed depends on frame rate.
        /// </summary>
        Vector3 loadingRotateVal_ = new Vector3(0, 0, 1);
        bool showLoadingRotate_ = true;

        public void Awake()
        {

        }

        public void initBookStorageUIShow( BookStorageAsset obj)
        {
            var cnt = obj.dataList_.Count;
            for (var i = 0; i < cnt; i++)
            {
                var shortcut = UnityEngine.Object.Instantiate(bookShortcutObj_);
                // Each clone is activated, so the template itself can stay inactive in the scene.
                shortcut.gameObject.SetActive(true);
                // Passing false keeps the template's local position, rotation and scale under the
                // new parent instead of preserving its world placement.
                shortcut.transform.SetParent(bookShortcutRoot_, false);
                shortcut.InitWithBookStorageData(obj.dataList_[i]);
            }
        }

        // Use this for initialization
        public void Start()
        {

           
            //加载服务器里面的
            if (bookStorageRef_ != null)
            {
                bookStorageRef_.LoadAssetAsync<BookStorageAsset>().Completed += (obj) =>
            {
                if (obj.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    initBookStorageUIShow(obj.Result);
                    showLoadingRotate_ = false;
                    imgLoading_.gameObject.SetActive(showLoadingRotate_);
                    return;
                }
                else
                {
                    UnityEngine.Debug.Log("BookStorageAsset 获取失败,应弹出界面重新获取");
                    return;
                }
            };
            }

        }

   
        // Update is called once per frame
        public void Update()
        {
            if (showLoadingRotate_ && imgLoading_ != null)
            {
                imgLoading_.transform.Rotate(loadingRotateVal_);
            }
        }
    }
}
