/*
 * Groups a list of FinderItem entries under a heading made of three name fields, desc, pic and
 * type. Every constructor argument is optional and left null when omitted, including the list
 * itself.
 */
using System;
using System.Collections.Generic;
namespace Bean
{
    [Serializable]
    public class Finder 
    {
        public String zh_name { get; set; }
        public String us_name { get; set; }
        public String jp_name { get; set; }
        public String desc { get; set; }
        public String pic { get; set; }
        public String type { get; set; }

        public List<FinderItem> data { get; set; }

        public override String ToString()
        {
            // data is concatenated directly, so the text shows the list's type name rather than
            // its items, or nothing when data is null.
            return "zh_name=" + zh_name + "\n us_name=" + us_name +
                   "\n jp_name=" + jp_name +
                   "\n desc=" +
                   desc +
                   "\n pic=" + pic + "\n type=" + type + "\n data=" + data;
        }

        public Finder(String zh_name = null, String us_name = null, String jp_name = null, String desc = null,
            String pic = null, String type = null, List<FinderItem> data = null)
        {
            this.zh_name = zh_name;
            this.us_name = us_name;
            this.jp_name = jp_name;
            this.desc = desc;
            this.pic = pic;
            this.type = type;
            this.data = data;
        }
    }
}
