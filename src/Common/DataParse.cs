/*
 * Serializable wrappers, each with one public list field named data, so that a payload whose data
 * array holds PageData, Song, Finder, Book or BookItem entries can be read into a typed list.
 */
using System.Collections.Generic;
using Bean;

namespace Common
{
    // 数据解析
    [System.Serializable]
    public class DataParser
    {
        public List<PageData> data;
    }

    [System.Serializable]
    public class SongData
    {
        public List<Song> data;
    }

    [System.Serializable]
    public class FindData
    {
        public List<Finder> data;
    }

    [System.Serializable]
    public class PBooks
    {
        public List<Book> data;
    }

    [System.Serializable]
    public class PBookItems
    {
        public List<BookItem> data;
    }
}
