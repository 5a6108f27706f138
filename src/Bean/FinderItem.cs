/*
 * One entry of a Finder's data list, held as auto-properties. The constructor defaults every
 * string to null and type to -1, so an entry built without a type can be told apart from one with
 * type 0.
 */
using System;

namespace Bean
{
    [Serializable]
    public class FinderItem
    {
        public String id { get; set; }
        public String name { get; set; }
        public String pic { get; set; }
        public String long_pic { get; set; }
        public String desc { get; set; }
        public String price { get; set; }
        public int type { get; set; }
        


        public FinderItem(String id = null, String name = null, String pic = null,
            String long_pic = null, String desc = null,String price = null, int type = -1)
        {
            this.id = id;
            this.name = name;
            this.pic = pic;
            this.long_pic = long_pic;
            this.desc = desc;
            this.price = price;
            this.type = type;
        }

        /// <summary>
        /// Prints every field except type.
        /// </summary>
        public override String ToString()
        {
            return "id=" + id + " \n name=" + name + " \n pic=" + pic +
                   " \n longPic=" + long_pic + "  \n  desc=" +
                   desc + "  \n price=" + price;
        }
    }
}
