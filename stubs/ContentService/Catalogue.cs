// Stands in for the app's content service: the catalogue (read from catalogue.json), the JSON
// bodies of the /Publicapi endpoints built from it, and the media it serves itself (WAV audio,
// LRC lyrics, blank PNG covers, HTML documents), all generated in code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace ContentService
{
    // ---- catalogue.json: the output shapes plus what the service needs to make the media ----

    public class CatSong
    {
        public string id, title, introduction, pic, url, lrc, created_at;
        public double duration;              // seconds of WAV audio, 3..6
        public List<string> lyrics;          // one LRC line each, spread over the duration
    }

    public class CatAlbum
    {
        public string id, name, pic, long_pic, desc, price;
        public List<CatSong> songs;
    }

    public class CatListen
    {
        public string zh_name, us_name, jp_name, desc, pic, type;
        public List<CatAlbum> data;
    }

    public class CatFinderItem
    {
        public string id, name, pic, long_pic, desc, price;
        public int type;
    }

    public class CatFinder
    {
        public string zh_name, us_name, jp_name, desc, pic, type;
        public List<CatFinderItem> data;
    }

    public class CatBookItem
    {
        public string id, name, pic, price;
        public int type;
    }

    public class CatBook
    {
        public string id, name, pic, long_pic, desc;
        public int price, type;
        public List<CatBookItem> books;
    }

    public class CatDoc
    {
        public string path, title;
        public List<string> paragraphs;
    }

    public class Catalogue
    {
        public List<CatFinder> discovery;
        public List<CatListen> listen;
        public List<CatBook> bookCategories;
        public List<CatDoc> docs;

        public IEnumerable<CatAlbum> Albums => listen.SelectMany(l => l.data);
        public IEnumerable<CatSong> Songs => Albums.SelectMany(a => a.songs);

        public static Catalogue Load(string path)
        {
            var cat = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(path, Encoding.UTF8));
            foreach (var s in cat.Songs)
                if (s.duration < 3 || s.duration > 6 || s.lyrics == null || s.lyrics.Count == 0)
                    throw new InvalidDataException("song " + s.id + ": duration must be 3..6 s and lyrics non-empty");
            var ids = cat.Songs.Select(s => s.id).ToList();
            if (ids.Distinct().Count() != ids.Count) throw new InvalidDataException("song ids are not unique");
            return cat;
        }

        // ---- endpoint bodies (JSON text; the server Base64-encodes it) ----

        static string Abs(string baseUrl, string address)
        {
            if (string.IsNullOrEmpty(address) || address.Contains("://")) return address;
            return baseUrl + address.TrimStart('/');
        }

        static string Json(object list) => JsonConvert.SerializeObject(new Dictionary<string, object> { { "data", list } });

        object SongOut(CatSong s, string b) => new
        {
            s.id, s.title, s.introduction, pic = Abs(b, s.pic), url = Abs(b, s.url), lrc = Abs(b, s.lrc), s.created_at
        };

        object BookItemOut(CatBookItem i, string b) => new { i.id, i.name, i.type, pic = Abs(b, i.pic), i.price };

        public string FindData(string b) => Json(discovery.Select(f => new
        {
            f.zh_name, f.us_name, f.jp_name, f.desc, pic = Abs(b, f.pic), f.type,
            data = f.data.Select(i => new
            {
                i.id, i.name, pic = Abs(b, i.pic), long_pic = Abs(b, i.long_pic), i.desc, i.price, i.type
            })
        }));

        public string ListenData(string b) => Json(listen.Select(l => new
        {
            l.zh_name, l.us_name, l.jp_name, l.desc, pic = Abs(b, l.pic), l.type,
            data = l.data.Select(a => new
            {
                a.id, a.name, pic = Abs(b, a.pic), long_pic = Abs(b, a.long_pic), a.desc, a.price
            })
        }));

        /// <summary>An album's songs or a picture-book category's books, one page of them
        /// (page counts from 1); an unknown id gives an empty list.</summary>
        public string SheetData(string b, string id, int page, int pageSize)
        {
            if (page < 1) page = 1;
            if (pageSize < 1) pageSize = 12;
            int skip = (int)Math.Min(int.MaxValue, (long)(page - 1) * pageSize);
            var album = Albums.FirstOrDefault(a => a.id == id);
            if (album != null) return Json(album.songs.Skip(skip).Take(pageSize).Select(s => SongOut(s, b)));
            var cat = bookCategories.FirstOrDefault(c => c.id == id);
            if (cat != null) return Json(cat.books.Skip(skip).Take(pageSize).Select(i => BookItemOut(i, b)));
            return Json(new object[0]);
        }

        public string Search(string b, string text)
        {
            if (string.IsNullOrEmpty(text)) return Json(new object[0]);
            return Json(Songs.Where(s => s.title.Contains(text)).Select(s => SongOut(s, b)));
        }

        public string Books(string b) => Json(bookCategories.Select(c => new
        {
            c.id, c.name, pic = Abs(b, c.pic), long_pic = Abs(b, c.long_pic), c.desc, c.price, c.type
        }));

        // ---- media, found by the relative address the catalogue gives it ----

        /// <summary>The bytes and content type for a media path (no leading '/'), or null.</summary>
        public Tuple<byte[], string> Media(string path)
        {
            foreach (var s in Songs)
            {
                if (s.url == path) return Tuple.Create(Wav(s), "audio/wav");
                if (s.lrc == path) return Tuple.Create(Encoding.UTF8.GetBytes(Lrc(s)), "text/plain; charset=utf-8");
            }
            foreach (var d in docs)
                if (d.path == path) return Tuple.Create(Encoding.UTF8.GetBytes(Html(d)), "text/html; charset=utf-8");
            if (path.EndsWith(".png", StringComparison.Ordinal) && Pics().Contains(path))
                return Tuple.Create(BlankPng, "image/png");
            return null;
        }

        HashSet<string> Pics()
        {
            var p = new HashSet<string>();
            foreach (var f in discovery) { p.Add(f.pic); foreach (var i in f.data) { p.Add(i.pic); p.Add(i.long_pic); } }
            foreach (var l in listen)
            {
                p.Add(l.pic);
                foreach (var a in l.data) { p.Add(a.pic); p.Add(a.long_pic); foreach (var s in a.songs) p.Add(s.pic); }
            }
            foreach (var c in bookCategories) { p.Add(c.pic); p.Add(c.long_pic); foreach (var i in c.books) p.Add(i.pic); }
            return p;
        }

        /// <summary>16-bit mono PCM at 8000 Hz: a quiet tone (pitch varies by song) with short fades.</summary>
        public static byte[] Wav(CatSong s)
        {
            const int rate = 8000;
            int n = (int)Math.Round(s.duration * rate);
            double freq = 330 + 20 * (s.id.Sum(ch => (int)ch) % 10);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
            int fade = rate / 20;
            for (int i = 0; i < n; i++)
            {
                double env = Math.Min(1.0, Math.Min(i, n - 1 - i) / (double)fade);
                w.Write((short)(2000 * env * Math.Sin(2 * Math.PI * freq * i / rate)));
            }
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>"[mm:ss.xx]text" lines, evenly spaced from 0 s, all inside the song's duration.
        /// No header tags and no blank lines: the app parses every line as a timed one.</summary>
        public static string Lrc(CatSong s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.lyrics.Count; i++)
            {
                int cs = (int)Math.Floor(s.duration * 100 * i / s.lyrics.Count);
                sb.AppendFormat(CultureInfo.InvariantCulture, "[{0:00}:{1:00}.{2:00}]{3}\n", cs / 6000, cs / 100 % 60, cs % 100, s.lyrics[i]);
            }
            return sb.ToString();
        }

        static string Html(CatDoc d)
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\n<html lang=\"zh-CN\"><head><meta charset=\"utf-8\"><title>")
              .Append(Esc(d.title)).Append("</title></head>\n<body><h1>")
              .Append(Esc(d.title)).Append("</h1>\n");
            foreach (var p in d.paragraphs) sb.Append("<p>").Append(Esc(p)).Append("</p>\n");
            sb.Append("</body></html>\n");
            return sb.ToString();
        }

        static string Esc(string t) => t.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        /// <summary>A 16x16 light-grey RGB PNG (stored, uncompressed zlib data).</summary>
        public static readonly byte[] BlankPng = MakePng(16, 16, 0xEE, 0xEE, 0xEE);

        static byte[] MakePng(int wd, int ht, byte r, byte g, byte bl)
        {
            var raw = new List<byte>();
            for (int y = 0; y < ht; y++) { raw.Add(0); for (int x = 0; x < wd; x++) { raw.Add(r); raw.Add(g); raw.Add(bl); } }
            var z = new List<byte> { 0x78, 0x01, 0x01, (byte)raw.Count, (byte)(raw.Count >> 8), (byte)~raw.Count, (byte)(~raw.Count >> 8) };
            z.AddRange(raw);
            uint a = 1, c = 0;
            foreach (var x in raw) { a = (a + x) % 65521; c = (c + a) % 65521; }
            z.AddRange(BE((c << 16) | a));
            var png = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            var ihdr = new List<byte>(); ihdr.AddRange(BE((uint)wd)); ihdr.AddRange(BE((uint)ht)); ihdr.AddRange(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z); Chunk(png, "IEND", new List<byte>());
            return png.ToArray();
        }

        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(List<byte> png, string type, List<byte> data)
        {
            var td = new List<byte>(Encoding.ASCII.GetBytes(type)); td.AddRange(data);
            uint crc = 0xFFFFFFFF;
            foreach (var x in td) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
            png.AddRange(BE((uint)data.Count)); png.AddRange(td); png.AddRange(BE(~crc));
        }
    }
}
