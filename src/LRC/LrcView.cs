/*
 * Shows song lyrics in a 300 by 180 scrolling list and keeps the line for the current playback
 * time highlighted near the middle. The widget holds one state object, and Update and
 * UpdateProgress pass straight through to it. SetMsg resets the view and starts a loader thread.
 * That thread finds the lyric file in the local cache, checks it against the remote length,
 * downloads or resumes it, and parses it into items sorted by time. The thread reports back
 * through setState inside the window scope, while UpdateProgress maps milliseconds to an item and
 * scrolls to it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Unity.UIWidgets.animation;
using Unity.UIWidgets.foundation;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.widgets;

namespace LRC
{
    /// <summary>
    /// Holds the requested id and src, and keeps its state object so outside code can push new
    /// sources and playback progress into it.
    /// </summary>
    public class LrcView : StatefulWidget
    {
        _StateLrcView state;

        public string id;
        public string src;

        /// <summary>
        /// Stores the values for the first createState and, once a state exists, starts a new load
        /// at once.
        /// </summary>
        public void Update(string id, string src)
        {
            this.id = id;
            this.src = src;
            if (state != null) state.SetMsg(id, src);
        }

        /// <summary>
        /// Does nothing until the state has been created.
        /// </summary>
        public void UpdateProgress(int current)
        {
            if (state != null) state.UpdateProgress(current);
        }

        /// <summary>
        /// Creates the state only once; later calls return the same object, so the reference Update
        /// and UpdateProgress use stays the one being built.
        /// </summary>
        public override State createState()
        {
            if (state == null)
            {
                state = new _StateLrcView();
            }
            return state;
        }
    }

    class _StateLrcView : State<LrcView>
    {
        /// <summary>
        /// Shared by every view, so only one UpdateProgress call at a time walks the items and
        /// moves the highlight.
        /// </summary>
        static UnityEngine.Object progressLock = new UnityEngine.Object();
        /// <summary>
        /// Breaks off the running load and drops the old lyrics first, so nothing from the previous
        /// song stays on screen. An empty id or src goes straight to the error view and starts no
        /// thread.
        /// </summary>
        public void SetMsg(string id, string src)
        {
            _BreakThread();
            if (lrc != null)
            {
                lrc._Dispose();
                lrc = null;
            }

            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(src))
            {
                isContinueLoad = false;
                setState(() =>
                 {
                     lrc = null;
                     isLoading = false;
                     loadErr = true;
                 });
                return;
            }

            setState(() =>
            {
                lrc = null;
                isLoading = true;
                loadErr = false;
            });
            this.id = id;
            this.src = src;
            // Set before the thread starts, because the download and parse steps return early
            // while it is false.
            isContinueLoad = true;
            // The network and file work runs on its own thread, which the next load or dispose
            // breaks off, so the caller is not blocked.
            _GetLrcFromSrc(src);
        }


        /// <summary>
        /// Together these choose what getChild builds: loading text, error text, or the list. It
        /// starts as loading, so the first frame shows the loading text.
        /// </summary>
        bool isLoading = true;
        bool loadErr = false;
        private string id;
        private string src;
        private Lrc lrc;
        Thread _thread;


        /// <summary>
        /// Cleared only for an empty id or src. downloadLrc, updateState and parseLrc check it and
        /// stop when it is false.
        /// </summary>
        bool isContinueLoad;

        /// <summary>
        /// Takes the playback position in milliseconds and rounds it to whole seconds. It then
        /// highlights the first item whose time rounds to the same second; if none matches, the
        /// highlight stays where it is. For example, 12600 ms gives 13, which matches an item at
        /// 12.8 s or 13.4 s.
        /// </summary>
        public void UpdateProgress(int current)
        {
#pragma warning disable 0420
            lock (progressLock)
            {
                if (lrc != null && lrc.lrcItems != null && lrc.lrcItems.Count > 0)
                {
                    int currentSecond = Convert.ToInt32(current * 1.0f / 1000);

                    for (int i = 0; i < lrc.lrcItems.Count; i++)
                    {
                        if (currentSecond == Convert.ToInt32(lrc.lrcItems[i].time))
                        {
                            setState(() =>
                            {
                                _PlayerIndex = i;
                            });
                            // Items are 24 high below a 90-high spacer, half the 180-high view, so
                            // an offset of index × 24 puts the highlighted item's top at the
                            // middle; item 5 scrolls to 120.
                            _controller.animateTo(_PlayerIndex * 24, TimeSpan.FromMilliseconds(500), Curves.ease);
                            // Only the first matching item is used.
                            return;
                        }
                    }


                }
            }
        }

        public override void initState()
        {
            base.initState();
            // The controller exists before the first load, so UpdateProgress can scroll as soon as
            // items arrive.
            _controller = new ScrollController();
            // Starts the first load from the values the widget was created with.
            SetMsg(widget.id, widget.src);
        }

        public override void dispose()
        {
            base.dispose();
            _controller.dispose();
            // Aborts a load that is still running, so its thread ends along with the view.
            _BreakThread();
        }

        #region	Bind
        public override Widget build(BuildContext context)
        {
            return new Container(
                width: 300,
                height: 180,
                child: getChild()
           );
        }

        /// <summary>
        /// Only reaches the list once isLoading and loadErr are both false, which only the
        /// successful end of parseLrc sets.
        /// </summary>
        Widget getChild()
        {
            if (isLoading)
                return new Center(child: new Text("歌词加载中...", style: new TextStyle(fontSize: 12, color: Common.CColor.a2)));
            if (loadErr)
                return new Center(child: new Text("未找到歌词", style: new TextStyle(fontSize: 12, color: Common.CColor.a2)));

            int _count = lrc.lrcItems.Count;
            return ListView.builder(
               scrollDirection: Axis.vertical,
               shrinkWrap: true,
               controller: _controller,
               physics: null,
               padding: null,
               primary: null,
               itemExtent: null,
               itemBuilder: delegate (BuildContext context, int index)
               {

                   // Index 0 and the last index are 90-high spacers, so the first and last lines
                   // can scroll to the middle. Lyric items sit at 1 to _count and map back by
                   // subtracting one; 10 lines give an itemCount of 12.
                   if (index == 0 || index == _count + 1)
                   {
                       return new Container(
                           height: 90
                       );
                   }

                   int _index = index - 1;
                   var data = lrc.lrcItems[_index].text;
                   return getItem(data, _index);
               },
               itemCount: _count + 2,
               addAutomaticKeepAlives: true,
               addRepaintBoundaries: true
            );
        }


        /// <summary>
        /// Each line is 24 high, the unit UpdateProgress scrolls by. The item at _PlayerIndex gets
        /// colour a2 and the rest get a4, and long text is cut to one line with an ellipsis.
        /// </summary>
        Widget getItem(string data, int index)
        {
            return new Container(
                alignment: Alignment.center,
                height: 24,
                padding: EdgeInsets.only(8, 0, 8, 0),
                child:
                new Text(data, maxLines: 1, softWrap: false, overflow: TextOverflow.ellipsis,
                    style: new TextStyle(
                        fontSize: 12,
                        foreground: null,
                        color: _PlayerIndex == index ? Common.CColor.a2 : Common.CColor.a4
                    )
                )
            );
        }

        #endregion

        #region	Http
        /// <summary>
        /// 获取文件长度
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        long getHttpFileLength(string src)
        {
            // Returns 0 when the request fails, times out after 2000 ms or the status is not OK.
            // Otherwise it returns ContentLength, which is -1 when the server sends no length;
            // getLrc treats anything not above 0 as no remote length.
            long totalsize = 0;
            HttpWebResponse myResp = null;
            HttpWebRequest MyRequest = null;
            try
            {

                MyRequest = (HttpWebRequest)WebRequest.Create(src);
                MyRequest.Timeout = 2000;
                myResp = (HttpWebResponse)MyRequest.GetResponse();
                if (myResp.StatusCode == HttpStatusCode.OK)
                    totalsize = myResp.ContentLength;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
            }
            finally
            {
                // Closing the response and aborting the request free the connection whatever the
                // outcome.
                if (myResp != null) myResp.Close();
                if (MyRequest != null) MyRequest.Abort();
            }
            return totalsize;
        }

        /// <summary>
        /// 检查本地歌词
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string checkLrc(string fileName)
        {
            // Creates the cache folder on first use, so the later download can open a file in it.
            string path = Application.persistentDataPath + "/cache/lrc/";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string savePath = path + fileName;
            if (System.IO.File.Exists(savePath))
                return savePath;
            return null;
        }

        /// <summary>
        /// 下载歌词(断点)
        /// </summary>
        /// <returns></returns>
        bool downloadLrc(string src, long startPos, string savePath)
        {
            // A load that has already been called off downloads nothing and reports failure.
            if (!isContinueLoad) return false;

            bool state = false;
            HttpWebRequest MyRequest = null;
            HttpWebResponse myResp = null;
            FileStream _FileStream = null;
            try
            {

                // OpenWrite opens an existing file without truncating it, or creates a new one,
                // and writes from the start unless the seek below moves it.
                _FileStream = System.IO.File.OpenWrite(savePath);
                MyRequest = (HttpWebRequest)WebRequest.Create(src);
                MyRequest.Timeout = 2000;
                MyRequest.KeepAlive = true;

                // To resume, asks the server for the bytes from startPos on and writes them after
                // the local bytes. With 1024 bytes cached, the request starts at byte 1024 and
                // writing goes on at offset 1024.
                if (startPos > 0)
                {
                    MyRequest.AddRange(Convert.ToInt32(startPos));//设置Range值
                    _FileStream.Seek(startPos, SeekOrigin.Begin);//设置FileStream开始写入位置
                }

                myResp = (HttpWebResponse)MyRequest.GetResponse();

                using (var stream = myResp.GetResponseStream())
                {
                    byte[] buffer = new byte[1024];

                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // A cleared flag ends the copy midway with false. The finally block still
                        // closes the file and the connection, and the partial file stays on disk.
                        if (!isContinueLoad)
                        {
                            return false;
                        }
                        _FileStream.Write(buffer, 0, read);
                    }
                }
                // Reached only after the whole body has been written.
                state = true;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.ToString());
                state = false;
            }
            finally
            {
                if (_FileStream != null) _FileStream.Close();
                if (myResp != null) myResp.Close();
                if (MyRequest != null) MyRequest.Abort();
            }
            return state;
        }

        #endregion

        #region 线程请关闭

        /// <summary>
        /// 打断线程
        /// </summary>
        void _BreakThread()
        {
            // Thread.Abort raises ThreadAbortException in the loader and ends it wherever it is.
            if (_thread != null && _thread.IsAlive) _thread.Abort();
        }

        /// <summary>
        /// One load at a time, across every lyric view: a new load waits until the one broken off
        /// has ended, so what that one still writes as it ends, to the view or to the shared cache
        /// file, cannot land after or under the new load.
        /// </summary>
        static readonly object loading = new object();

        void _GetLrcFromSrc(string src)
        {
            // src goes to getLrc as the thread start parameter, under the shared lock.
            _thread = new Thread(new ParameterizedThreadStart(o => { lock (loading) getLrc(o); }));
            _thread.Start(src);
        }

        /// <summary>
        /// 获取歌词
        /// </summary>
        void getLrc(object obj)
        {
            // The cache file is named by the last path segment of src, so two sources with the
            // same file name share one cache file.
            string _src = (string)obj;
            string path = checkLrc(Path.GetFileName(_src));
            if (path == null)
            {
                bool state = downloadLrc(_src, 0, Application.persistentDataPath + "/cache/lrc/" + Path.GetFileName(_src));
                updateState(state, Application.persistentDataPath + "/cache/lrc/" + Path.GetFileName(_src));
            }
            else
            {
                // For a cached file, the remote length decides the next step. Equal lengths parse
                // the local file, a longer local file is deleted and downloaded again, and a
                // shorter one is resumed; remote 2048 with local 1024 resumes from byte 1024.
                long remoteLen = getHttpFileLength(_src);
                FileStream _fs = System.IO.File.OpenRead(path); //读歌词
                long localLen = _fs.Length;
                _fs.Close();

                if (remoteLen > 0)
                {
                    if (remoteLen == localLen)
                    {
                        //本地无需下载歌词
                        parseLrc(path);
                    }
                    else if (localLen > remoteLen)
                    {
                        //文件损坏 删除本地
                        System.IO.File.Delete(path);
                        bool state = downloadLrc(_src, 0, path);
                        updateState(state, path);
                    }
                    else
                    {
                        //断点下载歌词
                        bool state = downloadLrc(_src, localLen, path);
                        updateState(state, path);
                    }
                }
                else
                {
                    // With no usable remote length, a non-empty cached file is parsed as it is,
                    // and an empty one is deleted and downloaded again.
                    if (localLen > 0)
                    {
                        //无网络解析本地
                        parseLrc(path);
                    }
                    else
                    {
                        System.IO.File.Delete(path);

                        //重下  or 失败
                        bool state = downloadLrc(_src, 0, path);
                        updateState(state, path);

                    }
                }


            }
        }


        /// <summary>
        /// Turns a download result into the next step: parse on success, show the error view on
        /// failure, and do nothing once the load has been called off.
        /// </summary>
        void updateState(bool state, string path)
        {
            if (!isContinueLoad) return;
            if (state)
            {
                parseLrc(path);
            }
            else
            {
                // Enters the widget's window scope, because this runs on the loader thread.
                using (WindowProvider.of(context).getScope())
                {
                    setState(() =>
                    {
                        isLoading = false;
                        loadErr = true;
                    });
                }
            }
        }

        /// <summary>
        /// Keeps what follows the first colon, without trailing brackets: "[offset:500]" gives
        /// "500".
        /// </summary>
        string SplitInfo(string line)
        {
            return line
                .Substring(line.IndexOf(":") + 1)
                .TrimEnd(']');
        }


        void parseLrc(string path)
        {
            if (!isContinueLoad) return;
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                // lrc is replaced before reading, so its items fill in as lines are read, while
                // the view shows loading until the final setState.
                lrc = new Lrc();

                using (FileStream _fss = System.IO.File.OpenRead(path))
                using (StreamReader streamReader = new StreamReader(_fss, System.Text.Encoding.UTF8))
                {
                    try
                    {
                        string str;
                        while ((str = streamReader.ReadLine()) != null)
                        {
                            // A load that has been called off stops here without any setState,
                            // leaving the view to whatever the next SetMsg sets.
                            if (!isContinueLoad) return;

                            // Header lines are kept whole, brackets and key included.
                            if (str.StartsWith("[ti:"))
                            {
                                // 歌词名
                                lrc.Title = str;
                                continue;
                            }

                            if (str.StartsWith("[ar:"))
                            {
                                // 演唱者
                                lrc.Artist = str;
                                continue;
                            }

                            if (str.StartsWith("[al:"))
                            {
                                // 专辑名
                                lrc.Album = str;
                                continue;
                            }

                            if (str.StartsWith("[by:"))
                            {
                                // 歌词制作人
                                lrc.lrcBy = str;
                                continue;
                            }
                            if (str.StartsWith("[offset:"))
                            {
                                // 全局时间偏移值，如果歌词整体偏慢或偏快，可用它调整.单位是毫秒
                                lrc.Offset = SplitInfo(str);
                                continue;
                            }

                            // Several time tags may lead one text, as in "[00:01.00][00:05.00]text":
                            // each tag gets an item with the text after the last one.
                            string text = str;
                            // For "[00:01.00][00:05.00]hi", the loop runs while the first ']'
                            // opens another tag, which leaves text as "[00:05.00]hi". The stripped
                            // prefix "[00:01.00]" splits into "[00:01.00", which is joined with
                            // "]hi", so both times carry "hi".
                            while (text.StartsWith("[") && text.IndexOf("][") >= 0 && text.IndexOf("][") == text.IndexOf(']'))
                            {
                                text = text.Substring(text.IndexOf(']') + 1);
                            }
                            foreach (string tag in str.Substring(0, str.Length - text.Length).Split(new[] { ']' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                lrc.lrcItems.Add(_formatLrcItem(tag + text.Substring(text.IndexOf(']'))));
                            }
                            // The last tag with its text, or a line with one tag, goes in as it
                            // is. A line that _formatLrcItem cannot split or parse throws into the
                            // catch below, and the whole load shows the error view.
                            lrc.lrcItems.Add(_formatLrcItem(text));

                        }
                        // In time order, as the lines are shown and followed.
                        lrc.lrcItems = lrc.lrcItems.OrderBy(item => item.time).ToList();

                        // Shows the list once every line has been read and sorted.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() =>
                            {
                                isLoading = false;
                                loadErr = false;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while reading or parsing lines end in the error view.
                        Debug.LogError("lrcView Lrc 412-->" + ex.ToString());
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() =>
                            {
                                isLoading = false;
                                loadErr = true;
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the file also end in the error view.
                Debug.LogError("lrcView Lrc 310-->" + ex.ToString());
                using (WindowProvider.of(context).getScope())
                {
                    setState(() =>
                    {
                        isLoading = false;
                        loadErr = true;
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Title, Artist, Album and lrcBy hold the whole tag line, and Offset holds the text after
        /// the colon. Nothing here applies Offset to item times.
        /// </summary>
        class Lrc
        {
            #region 基本信息
            public string Title { get; set; }

            public string Artist { get; set; }

            public string Album { get; set; }

            public string lrcBy { get; set; }

            public string Offset { get; set; }

            /// <summary>
            /// Empties the items and header values of a lyric set that is being replaced.
            /// </summary>
            public void _Dispose()
            {
                lrcItems.Clear();
                Title = null;
                Artist = null;
                Album = null;
                lrcBy = null;
                Offset = null;
            }


            #endregion

            public List<LrcItem> lrcItems = new List<LrcItem>();
        }

        /// <summary>
        /// One timed line: time in seconds from the start, and text for the words shown.
        /// </summary>
        class LrcItem
        {
            public double time { get; set; }

            public string text { get; set; }

        }

        private int _CurrentIndex;
        private ScrollController _controller;
        /// <summary>
        /// Index into lrcItems of the highlighted line, set by UpdateProgress and starting at 0.
        /// </summary>
        private int _PlayerIndex;

        #region 内部类


        /// <summary>
        /// 格式化解析
        /// </summary>
        LrcItem _formatLrcItem(string _line)
        {

            // Expects one tag followed by text. "[01:02.30]hello" loses its '[' and splits at ']'
            // into "01:02.30" and "hello". The time is parsed as "00:01:02.30", which gives 62.3
            // seconds, and any text after a further ']' is dropped.
            LrcItem model = new LrcItem();
            _line = _line.Replace("[", "");
            string[] arr = _line.Split(']');

            model.text = arr[1];
            model.time = TimeSpan.Parse("00:" + arr[0]).TotalSeconds;
            return model;
        }
        #endregion
    }

}
