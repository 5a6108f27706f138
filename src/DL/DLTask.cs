/*
 * Downloads one song to local storage on a thread that LoopDLUtil creates for it.
 * _setCancellationTokenSource must be called before _Start, so that the copy loop and _stop have a
 * token to use. _Start first checks whether the final file already exists. If not, it asks for the
 * remote length and resumes or starts a ".temp" file with an HTTP Range request. It copies the
 * body in 1024-byte chunks and renames the temp file to the final path only when the byte count
 * matches the length. Every state change is written to SqliteHelper and passed to LoopDLUtil's
 * callbacks, and both exit paths of _Start abort the current thread.
 */
using UnityEngine;
using System.IO;
using System.Net;
using System;
using Data;
using Bean;
using System.Threading;

namespace DL
{
    public class DLTask
    {
        public Song song { get; set; }

        /// <summary>
        /// Added to the final path to name the partial file; the final name exists only once a
        /// download is complete.
        /// </summary>
        private string Suffix = ".temp";
        /// <summary>
        /// Starts at -1 so that the first real percentage, even 0, always differs from it and gets
        /// reported.
        /// </summary>
        private int _percent = -1;

        public CancellationTokenSource _source;
        private CancellationToken _token;

        public void _Start()
        {
            _preCheckFile();
            _dlFile();
        }

        public void _setCancellationTokenSource(CancellationTokenSource source)
        {
            _source = source;
            _token = source.Token;
        }

        /// <summary>
        /// Ignores requests for another song's id and tasks that never received a source. Otherwise
        /// it cancels, and the copy loop sees this before writing its next chunk.
        /// </summary>
        public void _stop(string _id)
        {
            if (!_id.Equals(song.id) || _source == null)
            {
                return;
            }

            // Passing true makes Cancel throw on the first failing registered callback instead of
            // collecting the failures.
            _source.Cancel(true);
        }

        private void _preCheckFile()
        {
            //判断文件目录是否存在
            if (!Directory.Exists(Application.persistentDataPath + "/download/audio/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/download/audio/");
            }

            //取文件名
            string fileName = Path.GetFileName(song.url);
            //不同的文件路径，取不同的下载后地址
            // The song's id keeps the path the same on every run, so an interrupted download's temp
            // file is found and resumed.
            string fullPath = Application.persistentDataPath + "/download/audio/" + song.id + fileName;
            song.localPath = fullPath;

            //判断文件是否已经存在，这里判断本地存储
            if (File.Exists(fullPath))
            {
                // A file at the final path counts as done without contacting the server, and its
                // path is stored in the database.
                song.dlStatus = Status.STATUS_FINISHED;
                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_FINISHED);
                SqliteHelper.GetInstance().updateDLPath(song.id, song.localPath);
                UpdateStatus(song.id, Status.STATUS_FINISHED);
                // Aborting the current thread stops _Start here, so _dlFile is never reached for a
                // song that is already present.
                Thread.CurrentThread.Abort();
            }
            else
            {
                song.dlStatus = Status.STATUS_WAITING;

                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_WAITING);
                UpdateStatus(song.id, Status.STATUS_WAITING);
            }
        }

        private void _dlFile()
        {
            song.dlStatus = Status.STATUS_DOWNLOADING;

            SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_DOWNLOADING);
            UpdateStatus(song.id, Status.STATUS_DOWNLOADING);

            long sPos = 0;
            FileStream fs = null;
            // The partial file sits next to the final one, for example "<id>song.mp3.temp".
            string path = song.localPath + Suffix;
            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;

            //获取远程文件长度
            long hLength = _GetRemoteFileLength();

            Debug.LogError("远程文件长度为 -->" + hLength.ToString());


            // A zero length means the HEAD request failed or returned a status other than 200, and
            // -1 that it reported no length; in every case nothing is downloaded.
            if (hLength <= 0)
            {
                song.dlStatus = Status.STATUS_ERROR;
                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_ERROR);
                UpdateStatus(song.id, Status.STATUS_ERROR);
                return;
            }

            try
            {
                if (File.Exists(path))
                {
                    // OpenWrite keeps the existing bytes, so Length gives how much was saved by an
                    // earlier attempt.
                    fs = File.OpenWrite(path);
                    sPos = fs.Length;
                    // For a remote length of 1000, a 1200-byte temp file is discarded, a 1000-byte
                    // one is only renamed, and a 400-byte one is resumed at offset 400.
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
                        // The rename must follow fs.Close, or the open handle would block the
                        // move.
                        fileInfo.MoveTo(song.localPath);
                        song.dlStatus = Status.STATUS_FINISHED;

                        SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_FINISHED);
                        SqliteHelper.GetInstance().updateDLPath(song.id, song.localPath);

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
                    // FileMode.Create makes an empty temp file when none exists.
                    fs = new FileStream(path, FileMode.Create);
                    sPos = 0;
                }

                httpWebRequest = (HttpWebRequest)WebRequest.Create(song.url);
                httpWebRequest.KeepAlive = true;
                // A Range header is sent only when resuming. An offset above int.MaxValue makes
                // Convert.ToInt32 throw, and the catch below turns that into STATUS_ERROR.
                if (sPos > 0)
                {
                    //移动到远程指定位置
                    httpWebRequest.AddRange(Convert.ToInt32(sPos));
                }

                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                // Counts bytes from the resume point, so progress covers the whole file and not
                // only this session.
                long lastPos = sPos;

                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    byte[] bArr = new byte[1024];
                    int size = 0;
                    while ((size = stream.Read(bArr, 0, bArr.Length)) > 0)
                    {
                        // Cancellation is checked once per chunk. The temp file stays in place, so
                        // a later run resumes from it.
                        if (_token.IsCancellationRequested)
                        {
                            song.dlStatus = Status.STATUS_STOPPED;
                            SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_STOPPED);
                            UpdateStatus(song.id, Status.STATUS_STOPPED);
                            return;
                        }

                        fs.Write(bArr, 0, size);

                        lastPos += size;
                        // For example, 512000 of 1024000 bytes gives 50. The float division keeps
                        // the fraction until Convert.ToInt32 rounds it to the nearest whole
                        // number.
                        UpdatePercent(song.id, Convert.ToInt32(((float)(lastPos * 100) / hLength)));
                    }
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                // A stream that ends early leaves the temp file unrenamed, so the next attempt can
                // resume it.
                if (lastPos == hLength)
                {
                    //在写入文件完全 ，更新文件名字
                    FileInfo fileInfo = new FileInfo(path);
                    fileInfo.MoveTo(song.localPath);
                }

                song.dlStatus = (lastPos == hLength) ? Status.STATUS_FINISHED : Status.STATUS_ERROR;

                SqliteHelper.GetInstance().UpdateDLStatus(song.id, song.dlStatus);
                // The path is stored whether the result is FINISHED or ERROR.
                SqliteHelper.GetInstance().updateDLPath(song.id, song.localPath);
                UpdateStatus(song.id, song.dlStatus);
                return;
            }
            catch (Exception ex)
            {
                // Any network or file exception marks the song as failed and leaves the temp file
                // for a later resume.
                song.dlStatus = Status.STATUS_ERROR;
                SqliteHelper.GetInstance().UpdateDLStatus(song.id, Status.STATUS_ERROR);
                UpdateStatus(song.id, Status.STATUS_ERROR);
                Debug.LogError("exception-->" + ex);
                return;
            }
            finally
            {
                // This also runs after every return inside the try, including the stop and
                // already-complete paths, so the download thread always ends through the Abort
                // below. The early return for a bad length sits before the try and skips it.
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
                Thread.CurrentThread.Abort();
            }
        }


        /// <summary>
        /// Sends a HEAD request with a 2-second timeout. It returns 0 on any exception or on a
        /// status other than 200. On 200 it returns ContentLength, which is -1 when the server
        /// sends no length.
        /// </summary>
        private long _GetRemoteFileLength()
        {
            long hLength = 0;
            HttpWebResponse httpWebResponse = null;
            HttpWebRequest httpWebRequest = null;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(song.url);
                httpWebRequest.Method = "HEAD";
                httpWebRequest.Timeout = 2000;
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



        /// <summary>
        /// Writes the status to the database itself and then calls LoopDLUtil's status callback on
        /// this download thread, if one is set.
        /// </summary>
        private void UpdateStatus(string id, int status)
        {
            SqliteHelper.GetInstance().UpdateDLStatus(song.id, status);
            if (LoopDLUtil.GetInstance()._dlStatus != null)
            {
                LoopDLUtil.GetInstance()._dlStatus(id, status);
            }
        }

        /// <summary>
        /// Suppresses repeats of the same value and then passes on only multiples of 4. Reports of
        /// 37, 38 and 39 are dropped, and 40 is stored and sent. _percent records every new value,
        /// so a later 40 after 40 is also skipped.
        /// </summary>
        private void UpdatePercent(string id, int percent)
        {
            if (_percent == percent)
            {
                return;
            }
            _percent = percent;

            if (percent % 4 != 0)
            {
                return;
            }

            SqliteHelper.GetInstance().UpdateDLPercent(song.id, percent);

            if (LoopDLUtil.GetInstance()._dlProgress != null)
            {
                LoopDLUtil.GetInstance()._dlProgress(id, percent);
            }
        }
    }
}
