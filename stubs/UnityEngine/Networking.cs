// Stand-in for Unity's web access (WWW): a real HTTP GET or file read, off the main thread.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        volatile bool done;

        public WWW(string url)
        {
            this.url = url;
            new Thread(() =>
            {
                try
                {
                    bytes = url.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                        ? new WebClient().DownloadData(url)
                        : File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                    bytes = new byte[0];
                }
                done = true;
            }) { IsBackground = true }.Start();
        }

        public string url { get; }
        public bool isDone => done;
        public byte[] bytes { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes ?? new byte[0]);
        public string error { get; private set; }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a running download and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
