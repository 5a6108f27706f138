/*
 * Holds the book chosen on the shelf and creates the reading state for it; it is opened as a
 * dialog content when a book is tapped.
 */
using Bean;
using Unity.UIWidgets.widgets;

namespace PictureBook
{
    /// <summary>
    ///     绘本阅读主态件
    /// </summary>
    public class PBTask : StatefulWidget
    {
        /// <summary>
        ///     书籍
        /// </summary>
        public BookItem _book;

        public PBTask(BookItem book) : base(null)
        {
            _book = book;
        }

        public override State createState()
        {
            return new _StatePBTask();
        }
    }
}
