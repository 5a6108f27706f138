/*
 * Fills a book entry in the shelf UI and wires its button. If the book's Addressables content
 * still has bytes to download, the button shows the size and starts a download with a progress
 * bar. Otherwise, or once the download succeeds, it becomes a read button that loads the reading
 * scene. InitWithBookStorageData must be called first, as it stores the asset reference the other
 * methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using Evnero.Book;


public class UI_BookShortcut :MonoBehaviour
{
    public Image bookThumbnail_;
    public Text bookName_;
    public Slider progressBar_;
    public Button readButton_;
    public Text buttonText_;

    AssetReference bookAssetRef_;
    /// <summary>
    /// False while a download is needed, true once the book can be read.
    /// </summary>
    bool downSuccessed;
    public void InitWithBookStorageData(BookStorage bs)
    {
        this.bookName_.text = bs.bookName_;
        // The thumbnail is set whenever its load finishes; on failure the image is left as it was.
        bs.bookThumbnail_.LoadAssetAsync().Completed += delegate (AsyncOperationHandle<Sprite> s)
           {
               if (s.Status == AsyncOperationStatus.Succeeded)
               {
                   this.bookThumbnail_.sprite = s.Result;
               }
           };

        progressBar_.gameObject.SetActive(false);
        this.buttonText_.text = "";
        this.bookAssetRef_ = bs.bookAssetRef_;
        //计算下载书本资源的尺寸大小
        var pc = Addressables.GetDownloadSizeAsync(this.bookAssetRef_);
        // If the size query fails, the label stays empty and this code adds no click listener.
        pc.Completed += delegate (AsyncOperationHandle<long> obj)
           {
               if (obj.Status == AsyncOperationStatus.Succeeded)
               {
                   if (obj.Result > 0)
                   {
                       long size = obj.Result;
                       if (size < 1024)
                       {
                           buttonText_.text = string.Format("下载:{0}B", obj.Result);
                       }
                       else if (size >= 1024 && size < 1024 * 1024)
                       {
                           // Integer division truncates: 1536 bytes shows as 1KB and 5,000,000
                           // bytes as 4MB.
                           buttonText_.text = string.Format("下载:{0}KB", obj.Result / 1024);

                       }
                       else
                       {
                           buttonText_.text = string.Format("下载:{0}MB", obj.Result / 1024 / 1024);
                       }

                       downSuccessed = false;
                       // 需要下载 数据
                       readButton_.onClick.RemoveAllListeners();
                       // The listeners were cleared just before, so a click only starts the
                       // download.
                       readButton_.onClick.AddListener(delegate ()
                       {

                           //开始下载书本资源
                           var downloadStatus = Addressables.DownloadDependenciesAsync(this.bookAssetRef_);
                           progressBar_.gameObject.SetActive(true);
                           // 开启协程异步更新UI
                           StartCoroutine(this.DownloadBookAsset(downloadStatus));
                       }
                       );

                   }
                   else
                   {
                       this.buttonText_.text = "阅读";
                       downSuccessed = true;
                       SetButtonReadCallBack();


                   }

               }
           };
    }


    private void SetButtonReadCallBack()
    {

        // Clearing first means a click runs only this reading handler, not the download one.
        readButton_.onClick.RemoveAllListeners();
        readButton_.onClick.AddListener(delegate ()
        {
            // The chosen book is stored on BookManager before the reading scene loads.
            BookManager.GetInstance().currentReadBookAR_ = this.bookAssetRef_;

            AsyncOperation ao = SceneManager.LoadSceneAsync("ReadBookScene", LoadSceneMode.Single);
            // 阻止当前协程
            ao.allowSceneActivation = false;
            // The load moves on with the frames, so it is waited for in a coroutine.
            IEnumerator Activate()
            {
                // Activation stays held until progress reaches 0.9, the point where Unity waits
                // for allowSceneActivation.
                while (ao.progress < 0.9f)
                {
                    Debug.Log((int)(ao.progress * 100));
                    yield return null;
                }
                // 继续当前协程
                ao.allowSceneActivation = true;
            }
            StartCoroutine(Activate());
        }
        );
    }

    /// <summary>
    /// Copies PercentComplete (0 to 1) into the slider once per frame until the download ends,
    /// then switches the button to reading if it succeeded.
    /// </summary>
    IEnumerator DownloadBookAsset(AsyncOperationHandle aoh)
    {

        // Status is None while the operation is still running, so the loop ends on success or
        // failure.
        while (aoh.Status == AsyncOperationStatus.None)
        {
            progressBar_.value = aoh.PercentComplete;
            yield return null;
        }
        progressBar_.gameObject.SetActive(false);
        // A failed download keeps the download button, for another try.
        if (aoh.Status != AsyncOperationStatus.Succeeded)
            yield break;
        this.buttonText_.text = "阅读";
        downSuccessed = true;
        SetButtonReadCallBack();

    }

}
