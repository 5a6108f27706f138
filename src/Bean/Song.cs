/*
 * Holds one song's metadata strings plus three values the constructor does not set: order,
 * localPath and dlStatus, which keep their defaults until assigned.
 */
using System;
namespace Bean
{
    [System.Serializable]
    public class Song 
    {
        public string id;

        public string title;

        public string introduction;

        public string pic;

        public string url;

        public string lrc;

        public string created_at;

        public int order;

        //本地路径
        public string localPath;

        public override string ToString()
        {
            // dlStatus is printed, but order and localPath are left out.
            return "id=" + id + "\n title=" + title + "\n  introduction=" + introduction + "\n  pic=" + pic +
                   "\n url=" + url + "\n  lrc=" + lrc + "\n  created_at=" + created_at + " \n dlStatus=" + dlStatus;
        }

        //下载状态
        public int dlStatus;

        /// <summary>
        /// Only the seven metadata strings are assigned, so a new Song has order and dlStatus at 0
        /// and localPath null.
        /// </summary>
        public Song(String id = null, String title = null, String introduction = null, String pic = null,
            String url = null,
            String lrc = null, String created_at = null)
        {
            this.id = id;
            this.title = title;
            this.introduction = introduction;
            this.pic = pic;
            this.url = url;
            this.lrc = lrc;
            this.created_at = created_at;
        }
    }
}
