/*
 * Runs song downloads as thread-pool work items. Several songs can download at the same time, and
 * jobs for the same song run one after another. tokens maps each song id to the cancellation
 * source of its newest job. gates maps each song id to a lock that a job holds from its checks
 * until its download ends. Each job records or updates the song's database row, treats an existing
 * final file as finished, and otherwise resumes or starts a ".temp" file with an HTTP Range
 * request. The status and percent events are raised on pool threads.
 */
using Bean;
using Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace DL
{
    public class PoolManager
    {
        public event Action<string, int> DLStatusCallback;
        public event Action<string, int> DLPercentCallback;

        private static UnityEngine.Object singleLock = new UnityEngine.Object();
        private static PoolManager _instance = null;

        // Shared by the caller's thread and the pool threads, so every use holds its lock.
        private Dictionary<string, CancellationTokenSource> tokens = new Dictionary<string, CancellationTokenSource>();
        // One lock object per song id, which a job holds from start to end.
        private Dictionary<string, object> gates = new Dictionary<string, object>();

        /// <summary>
        /// Added to the final path to name the partial file until the byte count matches the remote
        /// length.
        /// </summary>
        private string Suffix = ".temp";

        private PoolManager() { }
        public static PoolManager GetInstance()
        {
            if (_instance == null)
            {
                lock (singleLock)
                {
                    if (_instance == null)
                    {
                        _instance = new PoolManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// The new job is queued while the tokens lock is held. Its RunJob then waits for that lock
        /// before it can look up its gate.
        /// </summary>
        public void StartJob(Song song)
        {
            CancellationTokenSource source;
            lock (tokens)
            {
                // Starting a song that is already running cancels the earlier job, so the latest
                // request wins; the new job waits for the earlier one to end (see RunJob).
                if (tokens.TryGetValue(song.id, out source))
                {
                    source.Cancel();
                    tokens.Remove(song.id);
                }

                source = new CancellationTokenSource();
                CancellationToken token = source.Token;

                Holder holder = new Holder();
                holder.song = song;
                holder.token = token;
                ThreadPool.QueueUserWorkItem(RunJob, holder);
                // Added under the lock, which downloadEnd also takes, so a very fast job cannot
                // end before this entry exists.
                tokens.Add(song.id, source);
            }
        }

        /// <summary>
        /// Does nothing if the song has no registered job. Otherwise it marks STOPPED right away.
        /// The job itself writes STOPPED again when it sees the token between chunks, or returns
        /// unseen if it has not started.
        /// </summary>
        public void StopJob(Song song)
        {
            CancellationTokenSource source;
            lock (tokens)
            {
                if (tokens.TryGetValue(song.id, out source))
                {
                    source.Cancel();

                    song.dlStatus = Status.STATUS_STOPPED;

                    SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_STOPPED);
                    UpdateStatus(song.id, Status.STATUS_STOPPED);
                }
            }
        }

        /// <summary>
        /// Only UpdateStatus calls this, and only for FINISHED. After STOPPED or ERROR the entry
        /// stays until StartJob replaces it.
        /// </summary>
        private void downloadEnd(string id)
        {
            lock (tokens)
            {
                tokens.Remove(id);
            }
        }

        private void RunJob(System.Object info)
        {
            var holder = (info as Holder);
            var song = holder.song;
            var token = holder.token;

            object gate;
            lock (tokens)
            {
                if (!gates.TryGetValue(song.id, out gate))
                {
                    gate = new object();
                    gates.Add(song.id, gate);
                }
            }
            // A restarted song's job waits here until the earlier job has closed the temp file and
            // written its last status; a job cancelled before it began does nothing.
            lock (gate)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                //判断文件目录是否存在
                if (!Directory.Exists(Application.persistentDataPath + "/download/audio/"))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/download/audio/");
                }

                //取文件名
                string fileName = Path.GetFileName(song.url);
                //不同的文件路径，取不同的下载后地址
                string fullPath = Application.persistentDataPath + "/download/audio/" + fileName;
                song.localPath = fullPath;

                // A song with an existing database row gets its status updated. A song without one
                // gets a new row inserted with the status set just before.
                if (SqliteHelper.GetInstance().CheckDLAudioItem(song.id))
                {
                    //判断文件是否已经存在，这里判断本地存储
                    if (File.Exists(fullPath))
                    {
                        song.dlStatus = Status.STATUS_FINISHED;
                        SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_FINISHED);
                        UpdateStatus(song.id, Status.STATUS_FINISHED);
                        // Returns to skip the download; the pool thread goes on to other work.
                        return;
                    }
                    else
                    {
                        song.dlStatus = Status.STATUS_WAITING;

                        SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_WAITING);
                        UpdateStatus(song.id, Status.STATUS_WAITING);
                    }
                }
                else
                {

                    if (File.Exists(fullPath))
                    {
                        song.dlStatus = Status.STATUS_FINISHED;

                        SqliteHelper.GetInstance().InsertDLAudioItem(song);
                        UpdateStatus(song.id, Status.STATUS_FINISHED);
                        return;
                    }
                    else
                    {

                        song.dlStatus = Status.STATUS_WAITING;

                        SqliteHelper.GetInstance().InsertDLAudioItem(song);
                        UpdateStatus(song.id, Status.STATUS_WAITING);
                    }
                }


                // Runs inside the gate lock, so a restarted job for the same song starts only
                // after this one has returned.
                DlFile(song, token);
            }
        }

        /// <summary>
        /// Carries the song and its token into the thread-pool callback as the single state object
        /// it accepts.
        /// </summary>
        private class Holder
        {
            public CancellationToken token { get; set; }
            public Song song { get; set; }
        }

        /// <summary>
        /// Logs, raises DLStatusCallback on the calling pool thread, and frees the song's token
        /// entry once the song is finished.
        /// </summary>
        private void UpdateStatus(string id, int status)
        {
            Debug.LogError(string.Format("dl status:  id-->{0}  percent-->{1}", id, status));
            if (DLStatusCallback != null)
            {
                DLStatusCallback(id, status);
            }

            if (status == Status.STATUS_FINISHED)
            {
                downloadEnd(id);
            }
        }

        /// <summary>
        /// Passes on only multiples of 4 and does not filter repeats. For a 10 MB file, each
        /// percent spans about 100 chunks of 1024 bytes, so a value such as 40 can be raised many
        /// times.
        /// </summary>
        private void UpdatePercent(string id, int percent)
        {
            if (percent % 4 != 0)
            {
                return;
            }
            Debug.LogError(string.Format("progress:  id-->{0}  percent-->{1}", id, percent));
            if (DLPercentCallback != null)
            {
                DLPercentCallback(id, percent);
            }
        }


        private void DlFile(Song song, CancellationToken token)
        {
            long sPos = 0;
            FileStream fs = null;
            string path = song.localPath + Suffix;
            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;

            //获取远程文件长度
            long hLength = GetRemoteFileLength(song.url);

            // A length of -1 means the server gave none; that, like 0, downloads nothing.
            if (hLength <= 0)
            {
                Debug.LogError("远程文件长度为 0 ！！1");
                UpdateStatus(song.id, Status.STATUS_ERROR);
                song.dlStatus = Status.STATUS_ERROR;
                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_ERROR);

                return;
            }

            try
            {
                // OpenWrite keeps the saved bytes, so Length is the resume offset.
                if (File.Exists(path))
                {
                    fs = File.OpenWrite(path);
                    sPos = fs.Length;
                    Debug.Log(string.Format("11  HLength-->{0}, sPos-->{1}", hLength, sPos));
                    // For a remote length of 1000, a 1200-byte temp file restarts from 0, a
                    // 1000-byte one is renamed, and a 400-byte one resumes at 400.
                    if (sPos > hLength)
                    {
                        fs.Close();
                        //本地文件写入的长度 大于 总长度 则 清空 从0开始下载
                        File.Delete(path);
                        fs = new FileStream(path, FileMode.Create);
                        sPos = 0;
                    }
                    else if (sPos == hLength)
                    {
                        //说明已经下载完成 未写入临时文件 修改文件名 
                        if (fs != null)
                        {
                            fs.Close();
                            fs = null;
                        }
                        FileInfo fileInfo = new FileInfo(path);
                        // The stream is closed first, because an open handle would block the move.
                        fileInfo.MoveTo(song.localPath);
                        song.dlStatus = Status.STATUS_FINISHED;

                        SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_FINISHED);

                        UpdateStatus(song.id, Status.STATUS_FINISHED);
                        return;
                    }
                    else
                    {
                        //断点续传
                        fs.Seek(sPos, SeekOrigin.Begin);
                    }
                }
                else
                {
                    fs = new FileStream(path, FileMode.Create);
                    sPos = 0;
                }

                Debug.Log(string.Format("22  HLength-->{0}, sPos-->{1}", hLength, sPos));
                httpWebRequest = (HttpWebRequest)WebRequest.Create(song.url);
                httpWebRequest.KeepAlive = true;
                // The Range header is sent only when resuming. An offset above int.MaxValue throws
                // in Convert.ToInt32 and ends in STATUS_ERROR through the catch.
                if (sPos > 0)
                {
                    //移动到远程指定位置
                    httpWebRequest.AddRange(Convert.ToInt32(sPos));
                }

                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                long lastPos = sPos;

                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    byte[] bArr = new byte[1024];
                    int size = 0;
                    while ((size = stream.Read(bArr, 0, bArr.Length)) > 0)
                    {
                        // Cancellation is checked once per chunk and leaves the temp file for a
                        // later resume.
                        if (token.IsCancellationRequested)
                        {
                            song.dlStatus = Status.STATUS_STOPPED;
                            UpdateStatus(song.id, Status.STATUS_STOPPED);

                            SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_STOPPED);

                            return;
                        }

                        fs.Write(bArr, 0, size);

                        lastPos += size;
                        // For example, 250000 of 1000000 bytes gives 25. It is computed in float
                        // and rounded by Convert.ToInt32.
                        UpdatePercent(song.id, Convert.ToInt32(((float)(lastPos * 100) / hLength)));
                    }
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                // If the stream ended short of the remote length, the temp file keeps its name and
                // the status becomes ERROR.
                if (lastPos == hLength)
                {
                    //在写入文件完全 ，更新文件名字
                    FileInfo fileInfo = new FileInfo(path);
                    fileInfo.MoveTo(song.localPath);
                }

                song.dlStatus = (lastPos == hLength) ? Status.STATUS_FINISHED : Status.STATUS_ERROR;

                SqliteHelper.GetInstance().UpdateDLStatus(song.id, song.dlStatus);
                UpdateStatus(song.id, song.dlStatus);
                return;
            }
            catch (Exception ex)
            {
                // Any network or file exception fails the job but keeps the temp file.
                song.dlStatus = Status.STATUS_ERROR;
                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_ERROR);
                UpdateStatus(song.id, Status.STATUS_ERROR);
                Debug.LogError("exception-->" + ex);
                return;
            }
            finally
            {
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }


        /// <summary>
        /// Sends the default GET with a 2-second timeout, reads only the headers and closes the
        /// response. It returns 0 on an exception or a status other than 200, and otherwise
        /// ContentLength, which is -1 when absent.
        /// </summary>
        private long GetRemoteFileLength(string src)
        {
            long hLength = 0;
            HttpWebResponse httpWebResponse = null;
            HttpWebRequest httpWebRequest = null;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(src);
                httpWebRequest.Timeout = 2000; //2s
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    hLength = httpWebResponse.ContentLength;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }

                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                }
            }
            return hLength;
        }
    }
}
