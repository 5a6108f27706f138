/*
 * Serializable record for one album: six public string fields, all set by a constructor whose
 * parameters default to null, and a ToString that prints each field as a labelled line.
 */
using System;

namespace Bean
{
[System.Serializable]
    public class Album 
    {
        public string id;

        public string name;

        public string pic;

        public string long_pic;

        public string desc;

        /// <summary>
        /// Price is kept as text here, while Book stores it as an int.
        /// </summary>
        public string price;

        public Album(string id = null, string name = null, string pic = null, string long_pic = null, string desc = null,string price = null)
        {
            this.id = id;
            this.name = name;
            this.pic = pic;
            this.long_pic = long_pic;
            this.desc = desc;
            this.price = price;
        }

        public override string ToString()
        {
            return "id=" + id + "\n  name=" + name + "\n pic=" + pic + "\n long_pic=" + long_pic + "\n desc=" + desc + "\n price=" + price;
        }
        
    }
}
