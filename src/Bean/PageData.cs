/*
 * Same heading shape as Finder, but with public fields and a list of Album entries. Every
 * constructor argument is optional and stays null when omitted.
 */
using System;
using System.Collections.Generic;
namespace Bean
{
    [System.Serializable]
    public class PageData 
    {
        public String zh_name;

        public String us_name;

        public String jp_name;

        public String desc;

        public String pic;

        public String type;

        public List<Album> data;


        public PageData(String zh_name = null, String us_name = null, String jp_name = null, String desc = null, String pic = null, String type = null, List<Album> data = null)
        {
            this.zh_name = zh_name;
            this.us_name = us_name;
            this.jp_name = jp_name;
            this.desc = desc;
            this.pic = pic;
            this.type = type;
            this.data = data;
        }

        public override String ToString()
        {
            // Labels follow the previous value with no separator, and data prints as the list's
            // type name, not its albums.
            return "zh_name=" + zh_name + "us_name=" + us_name + "jp_name=" + jp_name + "desc=" + desc + "pic=" + pic
                   + "type=" + type + "data=" + data;
        }
    }
}
