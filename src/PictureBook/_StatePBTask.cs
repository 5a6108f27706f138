/*
 * Prepares a picture book for reading in a modal dialog. It looks up the book's stored data, asks
 * Addressables how many bytes still need downloading, offers a download with a mobile-data check,
 * shows progress and then starts the reading scene. The state is a set of boolean flags that build
 * tests in a fixed order, so the first flag that is set chooses the panel. initState starts the
 * size query, and that query's callback, the tap handlers and the download progress callback
 * change the flags through setState. A nested task runs on a background thread that only paces
 * progress samples, while Loom runs the Addressables calls on the main thread.
 */
using System.Collections.Generic;
using Evnero.Book;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.gestures;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Image = Unity.UIWidgets.widgets.Image;
using Random = System.Random;
using System;
using Common;
using BookData;

namespace PictureBook
{
    /// <summary>
    /// State for the PBTask widget. It reaches the book only through widget._book and the
    /// BookStorage looked up from it, which is kept in _bookStorage for the download and read
    /// steps.
    /// </summary>
    class _StatePBTask : State<PBTask>
    {
        /// <summary>
        /// Checks the book before any async work. An empty id, or a book that BookHolder does not
        /// know, goes straight to the error panel without querying Addressables. Only a found
        /// BookStorage starts the size query, and that query's callback later clears _Initing.
        /// </summary>
        public override void initState()
        {
            base.initState();
            // string.IsNullOrEmpty covers both a null and an empty id. Either one sets the error
            // flags and leaves _bookStorage null, and the error panel that build then shows has no
            // buttons that would use it.
            if (string.IsNullOrEmpty(widget._book.id))
            {
                _Error = true;
                _Initing = false;
                return;
            }

            // The null-conditional in the log line lets a missing book be logged without throwing
            // before the null check below.
            _bookStorage = BookHolder.getInstance()._GetBook(widget._book.id);
            Debug.Log($"_bookStorage = {_bookStorage?.bookName_}");
            if (_bookStorage == null)
            {
                _Error = true;
                _Initing = false;
                return;
            }

            // The result arrives asynchronously. Until then _Initing stays true and build shows
            // the loading panel.
            _LoadBookState(_bookStorage);
        }

        /// <summary>
        /// Set when the book can't be found, the size query fails or a download reports -1. build
        /// tests it first, together with _NetError, so it hides every other panel.
        /// </summary>
        private bool _Error;
        /// <summary>
        /// True from construction until the first outcome is known. It is cleared on each exit path
        /// of initState and of the size callback.
        /// </summary>
        private bool _Initing = true;
        /// <summary>
        /// Set when the size query reports bytes still to fetch. It selects the download prompt
        /// with its Cancel and Confirm buttons.
        /// </summary>
        private bool _NeedLoad;
        /// <summary>
        /// Readable size shown in both download prompts. _LoadBookState formats it with integer
        /// division, giving values such as "4MB".
        /// </summary>
        private string _NeedLoadSize = "0B";
        /// <summary>
        /// Selects the progress panel. A confirm tap or an in-range progress report sets it, and a
        /// report of 100 or -1 clears it.
        /// </summary>
        private bool _Downloading = false;
        /// <summary>
        /// The last whole percentage reported, 0 to 99 while the download runs. Only the progress
        /// panel shows it.
        /// </summary>
        private int _DownloadedPercent = 0;
        private bool _Switching = false;
        /// <summary>
        /// Set when a confirm tap finds netType 0. build then shows the network message instead of
        /// the generic one.
        /// </summary>
        private bool _NetError = false;
        /// <summary>
        /// Set when the only-WiFi preference is 1 and netType is 1. It selects the prompt that asks
        /// whether to download over mobile data.
        /// </summary>
        private bool _OnlyWifi = false;
        /// <summary>
        /// Looked up once in initState and passed to both _DownloadBook and _ReadBook. It stays
        /// null when the lookup fails.
        /// </summary>
        public BookStorage _bookStorage;
        /// <summary>
        /// Chooses the error panel's text: the network-failure message when _NetError is set, and
        /// the generic retry message otherwise, including when both flags are set.
        /// </summary>
        private string _GetErrorMsg()
        {
            if (_NetError)
            {
                return "网络连接失败！请检查网络设置";
            }
            else
            {
                return "出错啦！请重试";
            }
        }
        /// <summary>
        /// Picks exactly one panel by testing flags in priority order: error, loading, download
        /// prompt, mobile-data prompt, progress, and otherwise the play prompt. Because earlier
        /// flags win, a handler only has to set the flag it wants and clear those ranked above it.
        /// For example, after a finished download, clearing _NeedLoad and _Downloading leaves the
        /// play prompt.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            // Both error flags share this panel. It has no buttons, and its text comes from
            // _GetErrorMsg.
            if (_Error || _NetError)
            {
                return new Container(alignment: Alignment.center,
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                alignment: Alignment.center,
                                child: new Text(_GetErrorMsg(), style: new TextStyle(fontSize: 14, color: CColor.a3)),
                                width: 256,
                                height: 96,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    )
                );
            }
            else if (_Initing)
            {
                // Shown while the size query started by _LoadBookState is pending.
                return new Container(alignment: Alignment.center,
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                alignment: Alignment.center,
                                child: new Text("正在加载...", style: new TextStyle(fontSize: 14, color: CColor.a3)),
                                width: 256,
                                height: 96,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    )
                );
            }
            else if (_NeedLoad)
            {
                // Download prompt built from _NeedLoadSize. Cancel closes the dialog, and Confirm
                // checks the network before anything starts.
                return new Container(alignment: Alignment.center,
                    child: new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                child: new Column(
                                    mainAxisAlignment: MainAxisAlignment.spaceAround,
                                    mainAxisSize: MainAxisSize.max,
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    verticalDirection: VerticalDirection.down,
                                    children: new List<Widget>()
                                    {
                                        new Center(child: new Text("需要下载 " + _NeedLoadSize + ", 后播放", style: new TextStyle(fontSize: 14, color: CColor.a3))),
                                        new Row(
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            mainAxisSize: MainAxisSize.max,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            verticalDirection: VerticalDirection.down,
                                            children: new List<Widget>()
                                            {
                                                new GestureDetector(
                                                    child: new Container(child: new Text("取消", style: new TextStyle(fontSize: 14, color: CColor.a4)), width: 90, height: 30, alignment: Alignment.center, decoration: new BoxDecoration(border: Border.all(CColor.a4, 1, BorderStyle.solid), borderRadius: BorderRadius.all(13))),
                                                    onTap: () =>
                                                    {
                                                        // Cancel pops the top route and closes the dialog.
                                                        // No download has been started at this point.
                                                        Navigator.of(context).pop();
                                                    }
                                                ),
                                                new GestureDetector(
                                                    child: new Container(child: new Text("确定", style: new TextStyle(fontSize: 14, color: CColor.a9)), width: 90, height: 30, alignment: Alignment.center, decoration: new BoxDecoration(color: CColor.a2, borderRadius: BorderRadius.all(13))),
                                                    onTap: () =>
                                                    {
                                                        // The network type is read at tap time, so a
                                                        // connection change after the dialog opened is seen.
                                                        var netType = Utils._getNetWorkType();
                                                        // netType 0 leads to the network error panel, and no
                                                        // download is started.
                                                        if (netType == 0)
                                                        {
                                                            setState(() =>
                                                            {
                                                                _NeedLoad = false;
                                                                _NetError = true;
                                                            });
                                                        }
                                                        else if (PlayerPrefs.GetInt(Constants.KEY_ONLY_WIFI_DL, 0) == 1 && netType == 1)
                                                        {
                                                            // When the only-WiFi preference is stored as 1 and
                                                            // netType is 1, the download waits for a second
                                                            // confirmation in the mobile-data prompt. The
                                                            // preference counts as 0 when it was never stored.
                                                            setState(() =>
                                                            {
                                                                _NeedLoad = false;
                                                                _OnlyWifi = true;
                                                            });
                                                        }
                                                        else
                                                        {
                                                             // Any other case downloads at once. The flags switch
                                                             // to the progress panel before _DownloadBook runs,
                                                             // so the panel reads 0% until the first report
                                                             // arrives.
                                                             setState(() =>
                                                            {
                                                                _NeedLoad = false;
                                                                _Downloading = true;
                                                            });
                                                            // Returns as soon as a background thread has
                                                            // started. Reports arrive later through _DLProgress.
                                                            _DownloadBook(_bookStorage);
                                                        }
                                                    }
                                                ),
                                            }
                                        )
                                    }
                                ),
                                width: 256,
                                height: 144,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    )
                );
            }
            else if (_OnlyWifi)
            {
                // Mobile-data prompt. It shows the same _NeedLoadSize as the first prompt.
                return new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                child: new Column(
                                    mainAxisAlignment: MainAxisAlignment.spaceAround,
                                    mainAxisSize: MainAxisSize.max,
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    verticalDirection: VerticalDirection.down,
                                    children: new List<Widget>()
                                    {
                                        new Text("是否使用流量下载", style: new TextStyle(fontSize: 14, color: CColor.a2)),
                                        new Text("你正在使用手机网络下载, 要使用" + _NeedLoadSize + "手机流量，确认下载?", style: new TextStyle(fontSize: 12, color: CColor.a4)),
                                        new Row(
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            mainAxisSize: MainAxisSize.max,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            verticalDirection: VerticalDirection.down,
                                            children: new List<Widget>()
                                            {
                                                new GestureDetector(
                                                    child: new Container(child: new Text("取消", style: new TextStyle(fontSize: 14, color: CColor.a4)), width: 90, height: 30, alignment: Alignment.center, decoration: new BoxDecoration(border: Border.all(CColor.a4, 1, BorderStyle.solid), borderRadius: BorderRadius.all(13))),
                                                    onTap: () =>
                                                    {
                                                        // Cancel here closes the dialog, the same as in the
                                                        // download prompt.
                                                        Navigator.of(context).pop();
                                                    }
                                                ),
                                                new GestureDetector(
                                                    child: new Container(child: new Text("确定", style: new TextStyle(fontSize: 14, color: CColor.a9)), width: 90, height: 30, alignment: Alignment.center, decoration: new BoxDecoration(color: CColor.a2, borderRadius: BorderRadius.all(13))),
                                                    onTap: () =>
                                                    {
                                                        // The network is checked again on this tap, and
                                                        // netType 0 shows the network error panel.
                                                        var netType = Utils._getNetWorkType();
                                                        if (netType == 0)
                                                        {
                                                            setState(() =>
                                                            {
                                                                _NeedLoad = false;
                                                                _NetError = true;
                                                            });
                                                        }
                                                        else
                                                        {
                                                             // Confirming here accepts mobile data, so the
                                                             // preference is not read again. Clearing _OnlyWifi
                                                             // lets build reach the progress panel.
                                                             setState(() =>
                                                            {
                                                                _OnlyWifi = false;
                                                                _Downloading = true;
                                                            });
                                                            _DownloadBook(_bookStorage);
                                                        }
                                                    }
                                                ),
                                            }
                                        )
                                    }
                                ),
                                width: 256,
                                height: 144,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    );
            }
            else if (_Downloading)
            {
                // Progress panel. It is rebuilt on each report, about once a second, with the
                // latest _DownloadedPercent.
                return new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                child: new Center(child: new Text("已下载 " + Convert.ToString(_DownloadedPercent) + "%", style: new TextStyle(fontSize: 14, color: CColor.a2))),
                                width: 244,
                                height: 144,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    );
            }
            else
            {
                // Play prompt, reached when nothing needs downloading or when a download reported
                // 100.
                return new Column(
                        mainAxisAlignment: MainAxisAlignment.center,
                        mainAxisSize: MainAxisSize.max,
                        crossAxisAlignment: CrossAxisAlignment.center,
                        verticalDirection: VerticalDirection.down,
                        children: new List<Widget>()
                        {
                            new Container(
                                child: new Column(
                                    mainAxisAlignment: MainAxisAlignment.spaceAround,
                                    mainAxisSize: MainAxisSize.max,
                                    crossAxisAlignment: CrossAxisAlignment.center,
                                    verticalDirection: VerticalDirection.down,
                                    children: new List<Widget>()
                                    {
                                        new Center(child: new Text("立即播放", style: new TextStyle(fontSize: 14, color: CColor.a3))),
                                        new Row(
                                            mainAxisAlignment: MainAxisAlignment.spaceAround,
                                            mainAxisSize: MainAxisSize.max,
                                            crossAxisAlignment: CrossAxisAlignment.center,
                                            verticalDirection: VerticalDirection.down,
                                            children: new List<Widget>()
                                            {
                                                new GestureDetector(
                                                    child: new Text("取消", style: new TextStyle(fontSize: 14, color: CColor.a4)),
                                                    onTap: () =>
                                                    {
                                                        Navigator.of(context).pop();
                                                    }
                                                ),
                                                new GestureDetector(
                                                    child: new Text("确定", style: new TextStyle(fontSize: 14, color: CColor.a2)),
                                                    onTap: () =>
                                                    {
                                                        // The app's audio player is stopped before the book
                                                        // scene starts.
                                                        AudioManager.AudioPlayer.getInstance().stop();
                                                        _ReadBook(_bookStorage);
                                                        // The dialog is popped right after the scene load
                                                        // starts. The load itself finishes later in
                                                        // OnReadBookSceneLoaded.
                                                        Navigator.of(context).pop();
                                                    }
                                                ),
                                            }
                                        )
                                    }
                                ),
                                width: 244,
                                height: 144,
                                decoration: new BoxDecoration(color: Colors.white, borderRadius: BorderRadius.all(8))
                            )
                        }
                    );
            }
        }

        private void SetLoadInterface()
        {
        }

        /// <summary>
        /// Hands the book to BookManager and loads the reading scene additively, so the current
        /// scene stays loaded underneath. Setup finishes in OnReadBookSceneLoaded.
        /// </summary>
        private void _ReadBook(BookStorage _book)
        {
            BookManager.GetInstance().currentReadBookAR_ = _book.bookAssetRef_;
            // A book without a loading image falls back to Texture2D.blackTexture, so the
            // loadInterface set here is never null.
            if (_book.bookLoadInterface_.texture == null)
            {
                BookManager.GetInstance().loadInterface = Texture2D.blackTexture;
            }
            else
            {
                BookManager.GetInstance().loadInterface = _book.bookLoadInterface_.texture;
            }
            // completed fires when loading is done. The handler is attached to the operation
            // returned by this call.
            SceneManager.LoadSceneAsync("ReadBookScene", LoadSceneMode.Additive).completed += OnReadBookSceneLoaded;
        }

        /// <summary>
        /// Runs after the additive load. When more than one scene is loaded, it makes the scene at
        /// index 1 active, so objects created afterwards go into that scene, and then starts
        /// playback.
        /// </summary>
        private void OnReadBookSceneLoaded( UnityEngine.AsyncOperation obj )
        {
            Debug.Log($"LoadSceneAsync OK ,SceneCount = {SceneManager.sceneCount}");
            // With only one scene loaded, no scene is activated and playback is not started.
            if(SceneManager.sceneCount > 1)
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));

                // A new ParentControler is created for each play and is not kept.
                new ParentControler.ParentControler()._StartPlay();
            }
        }

        /// <summary>
        /// Asks Addressables how many bytes of the book's asset are not yet local and maps the
        /// answer to a panel. A positive size gives the download prompt, zero or less gives the
        /// play prompt, and a failed query gives the error panel.
        /// </summary>
        private void _LoadBookState(BookStorage _book)
        {
            Addressables.GetDownloadSizeAsync(_book.bookAssetRef_).Completed += obj =>
            {
                // The user may have closed the dialog before the size arrived.
                if (!mounted) return;
                // A failed query counts as a general error, not a network error, so the generic
                // message is shown.
                if (obj.Status == AsyncOperationStatus.Succeeded)
                {
                    // A result of 0 means nothing is left to fetch, so the download prompt is
                    // skipped.
                    if (obj.Result > 0)
                    {
                        var _Size = "0B";
                        // Each unit uses integer division, so sizes are rounded down. 1023 gives
                        // "1023B", 1500 gives "1KB", and 5000000 gives "4MB", since 5000000 /
                        // 1048576 is about 4.77.
                        if (obj.Result < 1024)
                        {
                            _Size = $"{obj.Result}B";
                        }
                        else if (obj.Result >= 1024 && obj.Result < 1048576)
                        {
                            // 1024 bytes is 1 KB. The lower-bound test is already implied by the
                            // first branch.
                            _Size = $"{obj.Result / 1024}KB";
                        }
                        else
                        {
                            // 1048576 is 1024 × 1024. Every size at or above it is shown in whole
                            // MB, and there is no GB unit.
                            _Size = $"{obj.Result / 1048576}MB";
                        }
                        
                        // This setState runs from an Addressables callback, so it is wrapped in
                        // the window scope taken from the context.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() =>
                            {
                                _NeedLoadSize = _Size;
                                _Error = false;
                                _Initing = false;
                                _NeedLoad = true;
                            });
                        }
                    }
                    else
                    {
                        // Nothing to download. Clearing _Initing and _NeedLoad, while _Downloading
                        // and _OnlyWifi are still false, leaves the play prompt.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() =>
                            {
                                _Error = false;
                                _Initing = false;
                                _NeedLoad = false;
                            });
                        }
                    }
                }
                else
                {
                    // Error path. _Error wins over every other flag in build.
                    using (WindowProvider.of(context).getScope())
                    {
                        setState(() =>
                        {
                            _Error = true;
                            _Initing = false;
                            _NeedLoad = false;
                        });
                    }
                }
            };
        }

        /// <summary>
        /// Starts the download's pacing thread. Progress is reported through _DLProgress as whole
        /// percentages from 0 to 100, or -1 for a failed download.
        /// </summary>
        private void _DownloadBook(BookStorage _book)
        {
            // Each download gets a new task object that carries the book and the progress
            // delegate.
            var downloadTask = new _DownloadTask() { _book = _book };
            // Removing the handler before adding it keeps _DLProgress subscribed once, so each
            // report reaches it a single time.
            downloadTask._DLProgress -= _DLProgress;
            downloadTask._DLProgress += _DLProgress;
            // IsBackground lets the process exit without waiting for the pacing loop.
            new System.Threading.Thread(downloadTask._DownloadBookTask) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Receives reports on the main thread through Loom. A report of 100 records the book and
        /// shows the play prompt, a negative value shows the error panel, and any other value
        /// updates the percentage.
        /// </summary>
        private void _DLProgress(int progress)
        {
            // 添加到数据库: a finished book is recorded even if the user has closed the dialog
            // while it downloaded; the closed dialog is then left alone.
            if (progress == 100)
                Data.SqliteHelper.GetInstance().InsertBookItem(widget._book);
            // Once the state is unmounted, its context and setState can no longer be used, so
            // nothing else is done.
            if (!mounted) return;
            // Progress reports come through Loom, outside the widget's own event handling, so the
            // state change is wrapped in the window scope, just as in the size query callback.
            using (WindowProvider.of(context).getScope())
            {
                // Each report causes exactly one rebuild.
                setState(() =>
                {
                    // Only 100 counts as finished. Clearing both _NeedLoad and _Downloading makes
                    // build fall through to the play prompt. A failed download shows the error
                    // panel. Any other value keeps the progress panel and updates the percentage.
                    if (progress == 100)
                    {
                        _NeedLoad = false;
                        _Downloading = false;
                    }
                    else if (progress < 0)
                    {
                        _Downloading = false;
                        _Error = true;
                    }
                    else
                    {
                        _NeedLoad = false;
                        _Downloading = true;
                        _DownloadedPercent = progress;
                    }
                });
            }
        }

        /// <summary>
        /// Holds what the background thread needs: the book to download and the delegate to report
        /// to. Its loop shares the ended flag and the handle with closures that run on the main
        /// thread.
        /// </summary>
        private class _DownloadTask
        {
            /// <summary>
            /// Invoked only from main-thread closures. The null-conditional calls skip a report
            /// when nothing is subscribed.
            /// </summary>
            public OnDLProgress _DLProgress;
            public BookStorage _book;

            /// <summary>
            /// Thread entry. It queues the download start, then queues one sample each second until
            /// a sample sees that the handle has finished.
            /// </summary>
            public void _DownloadBookTask()
            {
                // Addressables and the dialog are main-thread only, so Loom starts the download
                // and takes each sample there; this thread only waits between the samples.
                // autoReleaseHandle is false, so the handle stays valid while it is sampled.
                var _downloadHandle = new AsyncOperationHandle();
                // ended and _downloadHandle are captured by the closures. The main thread writes
                // them, and this thread reads ended in the loop condition.
                var ended = false;
                // The start is queued rather than called, so the handle is assigned later, on the
                // main thread.
                Loom.QueueOnMainThread(() => _downloadHandle = Addressables.DownloadDependenciesAsync(_book.bookAssetRef_, autoReleaseHandle: false));
                // The progress is sampled about once a second. Convert.ToInt32 rounds to the
                // nearest whole number, so for example 0.426 is reported as 43, and a download
                // still running reports at most 99. Once it has ended, 100 is reported if it
                // succeeded and -1 if it failed, once, as the last report.
                while (!ended)
                {
                    // If the main thread is busy, several samples can be queued before one runs,
                    // because this loop keeps queuing one every second.
                    Loom.QueueOnMainThread(() =>
                    {
                        // Once a sample has seen the end and sent its final report, any later
                        // queued sample returns here. This is what sends 100 or -1 only once.
                        if (ended) return;
                        // Status None means the download is still running. Succeeded or Failed
                        // ends the loop.
                        ended = _downloadHandle.Status != AsyncOperationStatus.None;
                        if (!ended)
                            _DLProgress?.Invoke(Math.Min(Convert.ToInt32(_downloadHandle.PercentComplete * 100), 99));
                        else
                            _DLProgress?.Invoke(_downloadHandle.Status == AsyncOperationStatus.Succeeded ? 100 : -1);
                    });
                    // The sleep sets the pace. The loop exits on the first check after the main
                    // thread sets ended, so the thread can outlive the download by about a second.
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
    }
}
