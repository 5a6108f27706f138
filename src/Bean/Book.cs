/*
 * Two data classes with auto-properties: Book carries an album-like record whose price and type
 * are ints, and BookItem a shorter entry whose price is a string. Both print their values as
 * labelled lines.
 */
using System;
using UnityEngine;
namespace Bean
{
    [Serializable]
    public class Book
    {
        public string id { get; set; }
        public string name { get; set; }
        public string pic { get; set; }
        public string long_pic { get; set; }
        public string desc { get; set; }
        public int price { get; set; }
        public int type { get; set; }
        public override string ToString()
        {
            return "id=" + id + "\n name=" + name + "\n pic=" + pic + "\n long_pic=" + long_pic + "\n desc=" + desc + "\n price=" + price + "\n type=" + type;
        }
    }

    /// <summary>
    /// Unlike Book, BookItem has no Serializable attribute and no long_pic or desc.
    /// </summary>
    public class BookItem 
    {
        public string id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string pic { get; set; }
        public string price { get; set; }

        public override string ToString()
        {
            return "id=" + id + "\n name=" + name + "\n pic=" + pic + "\n type=" + type + "\n price=" + price;
        }
    }
}
