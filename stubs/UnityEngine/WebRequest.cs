// Stand-in for Unity's UnityWebRequest: a real HTTP GET off the main thread, whose `completed`
// is raised on the main thread in a later frame, as in Unity.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public string url { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            new Thread(() =>
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    using (var response = (HttpWebResponse)request.GetResponse())
                        Read(response);
                }
                catch (WebException e) when (e.Response is HttpWebResponse failed)
                {
                    Read(failed);
                    error = e.Message;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                EngineLoop.Post(() =>
                {
                    isDone = true;
                    op.Complete();
                });
            }) { IsBackground = true }.Start();
            return op;
        }

        void Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                downloadHandler.data = body.ToArray();
            }
        }

        /// <summary>
        /// Releases nothing in this stub, unlike Unity, where Dispose frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public partial class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }
}
