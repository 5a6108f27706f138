/*
 * Opens a book in ReadBookScene, loaded additively, and downloads its addressable content first
 * when needed. downloadBook first asks for the remaining download size. A positive size starts a
 * dependency download, whose completion records the book reference in BookManager and loads the
 * scene. A size of zero does the same at once. A coroutine logs download progress meanwhile.
 */
using UnityEngine;
using Evnero;
using Evnero.Book;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// 负责同下载图书包，为了测试方便临时建立
/// </summary>
public class PBDL : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void downloadBook(BookStorage bs)
    {

        Addressables.GetDownloadSizeAsync(bs.bookAssetRef_).Completed+=(AsyncOperationHandle<long> obj)=> 
        {
            if (obj.Status == AsyncOperationStatus.Succeeded)
            {
                // The download size counts the bytes not yet cached, so zero means the content is
                // already local and the else branch skips the download.
                if (obj.Result > 0)
                {
                    // The false argument keeps the handle from being released after completion, so
                    // it stays valid for the progress coroutine below.
                    AsyncOperationHandle aoh = Addressables.DownloadDependenciesAsync(bs.bookAssetRef_, false);
                    aoh.Completed += (AsyncOperationHandle obje) =>
                      {
                          if (obje.Status == AsyncOperationStatus.Succeeded)
                          {
                              //文件下载成功跳转至详情界面
                              Debug.LogError("success");
                              Singleton<BookManager>.GetInstance().currentReadBookAR_ = bs.bookAssetRef_;
                              SceneManager.LoadSceneAsync("ReadBookScene", LoadSceneMode.Additive);
                              // 跳转至详情界面携带的数据为BookAsset

                          }
                          else
                          {
                              // 出现了错误
                              Debug.LogError("failed");
                          }
                      };
                    StartCoroutine(DownloadBookAsset(aoh));
                }
                else
                {
                    Singleton<BookManager>.GetInstance().currentReadBookAR_ = bs.bookAssetRef_;
                    SceneManager.LoadSceneAsync("ReadBookScene", LoadSceneMode.Additive);
                    //已下载直接跳转至详情界面携带的数据为BookAsset
                }
            }
        };

    }

    private IEnumerator DownloadBookAsset(AsyncOperationHandle aoh) {
        // Polls once per frame until PercentComplete reaches 1 and logs the fraction each time.
        while (aoh.PercentComplete<1)
        {
            Debug.LogError("progress-->" + Convert.ToString(aoh.PercentComplete));
            yield return null;
        }
            
    }

}
