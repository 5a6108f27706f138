// Stands in for the app's content service: an HttpListener on 127.0.0.1 answering the
// /Publicapi endpoints (Base64 of UTF-8 JSON, as Utils._decrypt undoes) and serving the media
// and documents named in catalogue.json. Usable in-process (Server.Start) or as a program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ContentService
{
    public class Server
    {
        readonly HttpListener listener;
        readonly Catalogue catalogue;
        readonly Thread loop;

        /// <summary>"http://127.0.0.1:PORT/", ending in '/'.</summary>
        public string BaseUrl { get; }
        public int Port { get; }

        Server(HttpListener l, int port, Catalogue c)
        {
            listener = l; Port = port; catalogue = c;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            loop = new Thread(Accept) { IsBackground = true, Name = "ContentService" };
            loop.Start();
        }

        /// <summary>Starts serving on 127.0.0.1:port (0 = a free port), with catalogue.json
        /// from beside this assembly.</summary>
        public static Server Start(int port) => Start(port, null);

        public static Server Start(int port, string cataloguePath)
        {
            if (cataloguePath == null)
                cataloguePath = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "catalogue.json");
            var cat = Catalogue.Load(cataloguePath);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { l.Start(); return new Server(l, p, cat); }
                catch (Exception) when (port == 0 && attempt < 10) { l.Close(); }
            }
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            loop.Join(2000);
        }

        void Accept()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { if (!listener.IsListening) return; continue; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                var req = ctx.Request;
                string raw = Utf8Raw(req.RawUrl ?? "/");
                int q = raw.IndexOf('?');
                string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)).TrimStart('/');
                var args = Query(q < 0 ? "" : raw.Substring(q + 1));
                if (req.HttpMethod != "GET" && req.HttpMethod != "HEAD") { Send(ctx, 405, null, "text/plain", false); return; }

                string json = null;
                switch (path)
                {
                    case "Publicapi/getFindData": json = catalogue.FindData(BaseUrl); break;
                    case "Publicapi/getListenData": json = catalogue.ListenData(BaseUrl); break;
                    case "Publicapi/getBooks": json = catalogue.Books(BaseUrl); break;
                    case "Publicapi/search": json = catalogue.Search(BaseUrl, Arg(args, "search")); break;
                    case "Publicapi/getSongSheetData":
                        json = catalogue.SheetData(BaseUrl, Arg(args, "id"), Int(Arg(args, "page"), 1), Int(Arg(args, "pageSize"), 12));
                        break;
                }
                if (json != null)
                {
                    var body = Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
                    Send(ctx, 200, body, "text/plain", true);
                    return;
                }
                var media = catalogue.Media(path);
                if (media == null) Send(ctx, 404, Encoding.UTF8.GetBytes("not found\n"), "text/plain", false);
                else Send(ctx, 200, media.Item1, media.Item2, true);
            }
            catch (Exception e)
            {
                try { Send(ctx, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain", false); } catch (Exception) { }
            }
        }

        /// <summary>Writes a response; HEAD gets the headers only, "Range: bytes=N-" (or N-M)
        /// gets 206 with Content-Range.</summary>
        static void Send(HttpListenerContext ctx, int status, byte[] body, string type, bool ranges)
        {
            var res = ctx.Response;
            body = body ?? new byte[0];
            int start = 0, end = body.Length - 1;
            string range = ctx.Request.Headers["Range"];
            if (ranges) res.AddHeader("Accept-Ranges", "bytes");
            if (ranges && status == 200 && range != null && range.StartsWith("bytes=", StringComparison.Ordinal) && !range.Contains(","))
            {
                var parts = range.Substring(6).Split('-');
                if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out start))
                {
                    int last;
                    if (parts[1].Trim().Length > 0 && int.TryParse(parts[1].Trim(), out last) && last < end) end = last;
                    if (start >= body.Length || start > end)
                    {
                        res.StatusCode = 416;
                        res.AddHeader("Content-Range", "bytes */" + body.Length);
                        res.ContentLength64 = 0;
                        res.Close();
                        return;
                    }
                    status = 206;
                    res.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + body.Length);
                }
                else { start = 0; }
            }
            res.StatusCode = status;
            res.ContentType = type;
            int len = end - start + 1;
            res.ContentLength64 = len;
            // Mono writes the headers with at most ~16 KB of body, then the rest: on a kept-alive
            // connection that rest waits ~40 ms for a delayed ACK (Nagle). Closing the connection
            // after a large body flushes it at once.
            if (len > 12 * 1024) res.KeepAlive = false;
            if (ctx.Request.HttpMethod != "HEAD") res.OutputStream.Write(body, start, len);
            res.Close();
        }

        static Dictionary<string, string> Query(string qs)
        {
            var d = new Dictionary<string, string>();
            foreach (var pair in qs.Split('&'))
            {
                if (pair.Length == 0) continue;
                int e = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(e < 0 ? pair : pair.Substring(0, e));
                if (!d.ContainsKey(k)) d[k] = WebUtility.UrlDecode(e < 0 ? "" : pair.Substring(e + 1));
            }
            return d;
        }

        /// <summary>Mono's listener reads the request line as Latin-1, so text sent unescaped
        /// (the app appends the search text as typed) arrives as UTF-8 bytes in chars; undo that.</summary>
        static string Utf8Raw(string raw)
        {
            bool high = false;
            foreach (char ch in raw) { if (ch > 0xFF) return raw; if (ch >= 0x80) high = true; }
            if (!high) return raw;
            var bytes = new byte[raw.Length];
            for (int i = 0; i < raw.Length; i++) bytes[i] = (byte)raw[i];
            try { return new UTF8Encoding(false, true).GetString(bytes); }
            catch (ArgumentException) { return raw; }
        }

        static string Arg(Dictionary<string, string> d, string k) => d.TryGetValue(k, out var v) ? v : null;

        static int Int(string s, int dflt) => int.TryParse(s, out var v) ? v : dflt;

        /// <summary>args[0]: the port (0 or absent = a free one). Prints the base URL, then serves
        /// until stdin closes or the process is killed; with "--until-killed" as args[1] it
        /// ignores stdin (for running in the background with no input).</summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var server = Start(port);
            Console.Out.WriteLine(server.BaseUrl);
            Console.Out.Flush();
            if (args.Length > 1 && args[1] == "--until-killed") Thread.Sleep(Timeout.Infinite);
            while (Console.In.ReadLine() != null) { }
            server.Stop();
            return 0;
        }
    }
}
