/*
 * Lazily created singleton that opens one SQLite connection to data.db and offers reads and writes
 * for collected albums, collected audio kept in a user order, downloaded audio with its status,
 * percent and path, and downloaded book records. On Android and iOS the database file is copied
 * once from StreamingAssets to persistentDataPath before it is opened. Every query passes through
 * execute, which binds positional @p0, @p1… parameters on the shared connection. Most public
 * methods catch and log any exception and return a default instead: an empty or partly filled
 * list, false, null, 0, an empty string or STATUS_WAITING.
 */
using System;
using System.Collections.Generic;
using Bean;
using Common;
using DL;
using Mono.Data.Sqlite;
using UnityEngine;

namespace Data
{
    public class SqliteHelper
    {
        /// <summary>
        /// One name used both for the copy out of StreamingAssets and for the connection path, so
        /// both always refer to the same file.
        /// </summary>
        private static readonly string dbName = "data.db";
        /// <summary>
        /// Lock object for GetInstance; created once with the class.
        /// </summary>
        static UnityEngine.Object singleLock = new UnityEngine.Object();
        private static SqliteHelper _instance = null;

        /// <summary>
        /// The single connection shared by every method for the life of the instance.
        /// </summary>
        private SqliteConnection conn;
        /// <summary>
        /// command and dataReader are replaced on each execute call and hold only the latest ones.
        /// </summary>
        private SqliteCommand command;
        private SqliteDataReader dataReader;

        /// <summary>
        /// InitDB must run before Open: on mobile, Open points at the persistentDataPath copy,
        /// which has to exist first.
        /// </summary>
        private SqliteHelper()
        {
            InitDB();
            Open();
            initTables();
        }

        /// <summary>
        /// Double-checked lazy creation: the outer null test skips the lock once the instance
        /// exists, and the inner test stops a thread that waited on the lock from building a second
        /// instance.
        /// </summary>
        public static SqliteHelper GetInstance()
        {
            if (_instance == null)
            {
                lock (singleLock)
                {
                    if (_instance == null)
                    {
                        _instance = new SqliteHelper();
                    }
                }
            }

            return _instance;
        }

        private void InitDB()
        {
            // 初始化。如果是android或者ios，则判断是否存在有dbName的文件，如果没有，则把StreamingAssets底下的数据拷贝到外部
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The copy happens only when the file is missing, so a database already written on
                // an earlier launch is kept, along with its collections and download records.
                if (!System.IO.File.Exists(Application.persistentDataPath + "/" + dbName))
                {
                    CopyFileFromStreamingAssetsToPersistentDataPath("/" + dbName);
                }
            }
        }

        /// <summary>
        /// On Android streamingAssets sits inside the packed app and must be read through WWW; on
        /// iOS it is a plain folder, copied as a file.
        /// </summary>
        private void CopyFileFromStreamingAssetsToPersistentDataPath(string relativePath)
        {
            // Example: with relativePath "/data.db", from is streamingAssetsPath + "/data.db" and
            // to is persistentDataPath + "/data.db".
            string from = Application.streamingAssetsPath + relativePath;
            string to = Application.persistentDataPath + relativePath;

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(from);
                // Busy-waits until the read finishes, blocking the calling thread; the bytes are
                // only complete once isDone is true.
                while (!www.isDone)
                {
                }

                System.IO.File.WriteAllBytes(to, www.bytes);
            }
            else
            {
                // File.Copy throws if the target exists; InitDB checks that it doesn't before
                // calling.
                System.IO.File.Copy(from, to);
            }
        }

        private string getPath()
        {
            // On other platforms, such as the editor or desktop, the database is opened in place
            // inside StreamingAssets.
            string path = Application.streamingAssetsPath + "/" + dbName;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // 提到外部了
                path = Application.persistentDataPath + "/" + dbName;
            }

            return path;
        }

        private void Open()
        {
            conn = new SqliteConnection("Data Source=" + getPath());
            conn.Open();
        }

        public void Close()
        {
        }

        private void initTables()
        {
            
        }

        // 执行sql
        private SqliteDataReader execute(string sql, params object[] args)
        {
            // Parameters are named by position: args[0] binds to @p0, args[1] to @p1, and so on,
            // so each SQL text must use the same numbering as its argument order. A null argument
            // is bound as an empty string, not SQL NULL. The returned reader is left open for the
            // caller to close.
            command = conn.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, args[i] ?? "");
            }
            dataReader = command.ExecuteReader();
            return dataReader;
        }

        // 获取专辑收藏列表
        public List<Album> GetAlbums()
        {
            List<Album> albums = new List<Album>();
            SqliteDataReader sdr = null;
            try
            {
                // Columns are read by name; the album's desc field comes from the column named
                // descr.
                sdr = execute("select * from " + Tables.TABLE_COLLECT_ALBUM);
                while (sdr.Read())
                {
                    Album item = new Album();
                    item.id = Convert.ToString(sdr["id"]);
                    item.name = Convert.ToString(sdr["name"]);
                    item.pic = Convert.ToString(sdr["pic"]);
                    item.long_pic = Convert.ToString(sdr["long_pic"]);
                    item.desc = Convert.ToString(sdr["descr"]);
                    item.price = Convert.ToString(sdr["price"]);
                    albums.Add(item);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            // If reading fails part way, the albums already read are returned rather than an empty
            // list.
            return albums;
        }

        // 根据专辑id查询是否已经收藏
        public bool CheckAlbumCollectState(string id)
        {
            bool isCollect = false;
            SqliteDataReader sdr = null;
            try
            {
                // True as soon as one row matches; the row's content is not read.
                sdr = execute("select id from " + Tables.TABLE_COLLECT_ALBUM + " where id = @p0", id);
                if (sdr.Read())
                {
                    isCollect = true;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return isCollect;
        }

        // 删除album
        public void DelAlbumItem(string id)
        {
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("delete from " + Tables.TABLE_COLLECT_ALBUM + " where id = @p0", id);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        // 插入一条album记录
        public void InsertAlbumItem(Album album)
        {
            Debug.Log(album.ToString());
            SqliteDataReader sdr = null;
            try
            {
                // insert or ignore: if the new row breaks a uniqueness constraint of the table,
                // the existing row stays unchanged and no exception is raised. Values go in by
                // position, so the table's column order must be id, name, pic, long_pic, desc,
                // price.
                execute("insert or ignore into " + Tables.TABLE_COLLECT_ALBUM + " values " +
                        "(@p0, @p1, @p2, @p3, @p4, @p5)",
                    album.id, album.name, album.pic, album.long_pic, album.desc, album.price);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        /// <summary>
        /// Same insert as the Album overload, taking the six fields from a FinderItem instead.
        /// </summary>
        public void InsertAlbumItem(FinderItem album)
        {
            SqliteDataReader sdr = null;
            try
            {
                execute("insert or ignore into " + Tables.TABLE_COLLECT_ALBUM + " values " +
                        "(@p0, @p1, @p2, @p3, @p4, @p5)",
                    album.id, album.name, album.pic, album.long_pic, album.desc, album.price);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        // 查询全部的音频收藏列表
        public List<Song> GetSongs()
        {
            List<Song> songs = new List<Song>();

            SqliteDataReader sdr = null;
            try
            {
                // orderNum ascending is the user's list order; each song's order field carries
                // that number, which the Move methods use as from and to.
                sdr = execute("select * from " + Tables.TABLE_COLLECT_AUDIO + " order by orderNum ASC");
                while (sdr.Read())
                {
                    Song item = new Song();
                    item.id = System.Convert.ToString(sdr["id"]);
                    item.title = System.Convert.ToString(sdr["title"]);
                    item.introduction = System.Convert.ToString(sdr["introduction"]);
                    item.pic = System.Convert.ToString(sdr["pic"]);
                    item.url = System.Convert.ToString(sdr["url"]);
                    item.lrc = System.Convert.ToString(sdr["lrc"]);
                    item.order = System.Convert.ToInt32(sdr["orderNum"]);
                    songs.Add(item);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return songs;
        }

        // 根据音频id查询是否已经收藏
        public bool CheckAudioCollectState(string id)
        {
            bool isCollect = false;
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select id from " + Tables.TABLE_COLLECT_AUDIO + " where id = @p0", id);
                if (sdr.Read())
                {
                    isCollect = true;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return isCollect;
        }

        // 删除audio
        public void DelAudioItem(string id)
        {
            SqliteDataReader sdr = null;
            try
            {
                // The songs after it move up one place, so orderNum stays 0, 1, 2… with no gaps.
                execute("update " + Tables.TABLE_COLLECT_AUDIO + " set orderNum = orderNum - 1 where orderNum > " +
                        "(select orderNum from " + Tables.TABLE_COLLECT_AUDIO + " where id = @p0)", id).Close();
                // The delete runs after the shift because the shift's subquery needs the row to
                // look up its orderNum. Example: A=0, B=1, C=2; deleting B sets C to 1, then
                // removes B. If the id is not found, the subquery yields NULL, no row passes the
                // comparison, and nothing moves.
                sdr = execute("delete from " + Tables.TABLE_COLLECT_AUDIO + " where id = @p0", id);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        // 插入一条audio记录
        public void InsertAudioItem(Song song)
        {
            Debug.Log(song.ToString());
            SqliteDataReader sdr = null;
            try
            {
                // The new song gets orderNum equal to the current row count, which places it last:
                // with rows 0, 1, 2 it gets 3. The count is taken in a separate query before the
                // insert.
                int count = GetAudioCollectCount();
                execute("insert or ignore into " + Tables.TABLE_COLLECT_AUDIO + " values " +
                        "(@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    song.id, song.title, song.introduction, song.pic, song.url,
                    song.lrc, System.Convert.ToString(count));
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        /// <summary>
        /// Counts by reading every row of the collected audio table; returns 0 if the query fails.
        /// </summary>
        private int GetAudioCollectCount()
        {
            int count = 0;
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select id from " + Tables.TABLE_COLLECT_AUDIO);
                while (sdr.Read())
                {
                    count++;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return count;
        }

        /// <summary>
        /// Moves a song to a higher orderNum (from &lt; to). The rows between shift first, then the
        /// moved row is set, since setting it first would put it inside the shifted range. Example:
        /// A=0, B=1, C=2, D=3; moving A from 0 to 2 makes B=0, C=1, then A=2. No try block here:
        /// failures reach the caller.
        /// </summary>
        public void MoveAudioItemDown(string id, int from, int to)
        {
            execute("update " + Tables.TABLE_COLLECT_AUDIO + " set orderNum = orderNum -1 " +
                    "where orderNum > @p0 and orderNum <= @p1", from, to);
            execute("update " + Tables.TABLE_COLLECT_AUDIO + " set orderNum = @p0" +
                    " where id=@p1", to, id);
        }

        /// <summary>
        /// Moves a song to a lower orderNum (to &lt; from). Rows in [to, from], the moved one
        /// included, go up by one, then the moved row is set to to. Example: A=0, B=1, C=2, D=3;
        /// moving D from 3 to 1 gives B=2, C=3, D=4, then D=1. Failures reach the caller.
        /// </summary>
        public void MoveAudioItemUp(string id, int from, int to)
        {
            execute("update " + Tables.TABLE_COLLECT_AUDIO + " set orderNum = orderNum + 1 " +
                    "where orderNum >= @p0 and orderNum <= @p1", to, from);
            execute("update " + Tables.TABLE_COLLECT_AUDIO + " set orderNum = @p0" +
                    " where id=@p1", to, id);
        }

        public List<Song> GetAllDLAudioItems()
        {
            List<Song> songs = new List<Song>();

            SqliteDataReader sdr = null;
            try
            {
                // No order clause, so rows come back in whatever order SQLite returns them; path
                // maps to localPath and status to dlStatus.
                sdr = execute("select * from " + Tables.TABLE_DL_AUDIO);
                while (sdr.Read())
                {
                    Song item = new Song();
                    item.id = System.Convert.ToString(sdr["id"]);
                    item.title = System.Convert.ToString(sdr["title"]);
                    item.introduction = System.Convert.ToString(sdr["introduction"]);
                    item.pic = System.Convert.ToString(sdr["pic"]);
                    item.url = System.Convert.ToString(sdr["url"]);
                    item.lrc = System.Convert.ToString(sdr["lrc"]);
                    item.localPath = System.Convert.ToString(sdr["path"]);
                    item.dlStatus = System.Convert.ToInt32(sdr["status"]);
                    songs.Add(item);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return songs;
        }

        public Song GetDLAudioItem(string id)
        {
            // Stays null when no row matches or the query fails, so callers must test for null.
            Song item = null;

            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select * from " + Tables.TABLE_DL_AUDIO + " where id = @p0", id);
                if (sdr.Read())
                {
                    item = new Song();
                    item.id = System.Convert.ToString(sdr["id"]);
                    item.title = System.Convert.ToString(sdr["title"]);
                    item.introduction = System.Convert.ToString(sdr["introduction"]);
                    item.pic = System.Convert.ToString(sdr["pic"]);
                    item.url = System.Convert.ToString(sdr["url"]);
                    item.lrc = System.Convert.ToString(sdr["lrc"]);
                    item.localPath = System.Convert.ToString(sdr["path"]);
                    item.dlStatus = System.Convert.ToInt32(sdr["status"]);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return item;
        }

        public void InsertDLAudioItem(Song song)
        {
            SqliteDataReader sdr = null;
            try
            {
                int idx = GetAudioCollectCount();
                // Nine positional values; the ninth is always the string "0", and dlStatus is
                // stored in its string form.
                execute("insert or ignore into " + Tables.TABLE_DL_AUDIO + " values " +
                        "(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    song.id, song.title, song.introduction, song.pic, song.url,
                    song.lrc, song.localPath, System.Convert.ToString(song.dlStatus), "0");
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        public void delDLAudioItem(string id)
        {
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("delete from " + Tables.TABLE_DL_AUDIO + " where id = @p0", id);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        /// <summary>
        /// An id with no record updates nothing and raises no error.
        /// </summary>
        public void UpdateDLStatus(string sid, int status)
        {
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("update " + Tables.TABLE_DL_AUDIO + " set status = @p0" +
                              " where id = @p1", status, sid);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        // 更新当前音频下载路径
        public void updateDLPath(string sid, string newPath)
        {
            SqliteDataReader sdr = null;
            try
            {
                // Writes the url column, which getDLPath reads back; the path column that
                // GetDLAudioItem maps to localPath is not changed here.
                sdr = execute("update " + Tables.TABLE_DL_AUDIO + " set url=@p0 where id = @p1", newPath, sid);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        public string getDLPath(string sid)
        {
            // Returned as an empty string when no record matches or the query fails.
            string path = "";
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select url from " + Tables.TABLE_DL_AUDIO + " where id = @p0", sid);
                if (sdr.Read())
                {
                    path = System.Convert.ToString(sdr["url"]);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return path;
        }

        public int GetDLStatus(string sid)
        {
            SqliteDataReader sdr = null;
            // A missing record, or a failed query, reports STATUS_WAITING, so it looks the same as
            // a download that has not started.
            int status = Status.STATUS_WAITING;
            try
            {
                sdr = execute("select status from " + Tables.TABLE_DL_AUDIO + " where id = @p0", sid);
                if (sdr.Read())
                {
                    status = System.Convert.ToInt32(sdr["status"]);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return status;
        }

        public void UpdateDLPercent(string sid, int percent)
        {
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("update " + Tables.TABLE_DL_AUDIO + " set percent = @p0" +
                              " where id = @p1", percent, sid);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        public int GetDLPercent(string sid)
        {
            SqliteDataReader sdr = null;
            // 0 when the record is missing or the query fails.
            int percent = 0;
            try
            {
                sdr = execute("select percent from " + Tables.TABLE_DL_AUDIO + " where id = @p0", sid);
                if (sdr.Read())
                {
                    percent = System.Convert.ToInt32(sdr["percent"]);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return percent;
        }

        public bool CheckDLAudioItem(string id)
        {
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select id from " + Tables.TABLE_DL_AUDIO + " where id=@p0",
                              id);
                if (sdr.Read())
                {
                    // Returning here still runs the finally block, so the reader is closed before
                    // the result reaches the caller.
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return false;
        }

        public void InsertBookItem(BookItem item)
        {
            SqliteDataReader sdr = null;
            try
            {
                // Positional values id, name, pic, type, with type stored as its string form; a
                // conflicting row is ignored as in the other inserts.
                execute("insert or ignore into " + Tables.TABLE_DL_PB + " values " +
                        "(@p0, @p1, @p2, @p3)",
                    item.id, item.name, item.pic, System.Convert.ToString(item.type));
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        public void DelBookItem(string id)
        {
            SqliteDataReader sdr = null;
            try
            {
                execute(string.Format("delete from '{0}' where id = @p0", Tables.TABLE_DL_PB), id);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }
        }

        public List<BookItem> _GetAllBooks()
        {
            List<BookItem> items = new List<BookItem>();
            SqliteDataReader sdr = null;
            try
            {
                sdr = execute("select * from " + Tables.TABLE_DL_PB);
                while (sdr.Read())
                {
                    var item = new BookItem();
                    item.id = System.Convert.ToString(sdr["id"]);
                    item.name = System.Convert.ToString(sdr["name"]);
                    item.pic = System.Convert.ToString(sdr["pic"]);
                    // type goes back to an int here, matching the string written by
                    // InsertBookItem.
                    item.type = System.Convert.ToInt32(sdr["type"]);
                    items.Add(item);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
            }

            return items;
        }
    }

    /// <summary>
    /// Names of the four tables the helper uses; each SQL text above joins one of them in by string
    /// concatenation.
    /// </summary>
    public class Tables
    {
        public Tables()
        {
        }

        // 听力收藏表
        internal static readonly string TABLE_COLLECT_ALBUM = "tableCollectAlbum";
        internal static readonly string TABLE_COLLECT_AUDIO = "tableCollectAudio";

        // 下载记录表
        internal static readonly string TABLE_DL_AUDIO = "audioDLRecord";
        internal static readonly string TABLE_DL_PB = "pbDLRecord";
    }
}
