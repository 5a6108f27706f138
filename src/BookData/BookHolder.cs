/*
 * Keeps the book list that Init loads from an addressable asset and looks books up by id. A single
 * instance is created lazily under a lock, with a second null check inside the lock so that two
 * threads racing past the first check still build only one. _Data stays null until Init's load
 * callback assigns it. While it is null, every lookup yields null.
 */
using System.Collections.Generic;
using UnityEngine;

using Evnero.Book;

namespace BookData
{
    //加载图书管理
    //一下是 单例情况
    public class BookHolder
    {
        /// <summary>
        /// Lock object that guards only the first creation of the singleton.
        /// </summary>
        private static Object obj = new Object();
        private static BookHolder _instance = null;

        private BookHolder() { }

        public static BookHolder getInstance()
        {
            if (_instance == null)
            {
                lock (obj)
                {
                    if (_instance == null)
                    {
                        _instance = new BookHolder();
                    }
                }
            }

            return _instance;
        }

        public List<BookStorage> _Data { get; set; }

        /// <summary>
        /// Does a linear scan comparing bookId_ with Equals and returns the first match. It returns
        /// null when the list is unset or no id matches, so callers must check for null.
        /// </summary>
        public BookStorage _GetBook(string _bookId)
        {
            if (_Data == null)
            {
                return null;
            }

            foreach (var item in _Data)
            {
                if (item.bookId_.Equals(_bookId))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the book and only logs its id and name; an unknown id or an unloaded list logs
        /// an error and returns.
        /// </summary>
        public void _SetBookLoadInterface(string _bookId)
        {
            var _storage = _GetBook(_bookId);

            if (_storage == null)
            {
                Debug.LogError("_storage is null");
                return;
            }

            Debug.Log(_bookId);
            Debug.Log(_storage.bookName_);
        }
    }
}
