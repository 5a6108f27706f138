using System;
using Unity.UIWidgets.material;
using Unity.UIWidgets.widgets;

namespace PageMain
{
    /// <summary>
    /// A page the menu opens: its label, its icon, and the route that shows it.
    /// </summary>
    public class Page
    {
        public readonly string name;
        public readonly string cover;
        private readonly Func<Widget> page;

        public Page(string name, string cover, Func<Widget> page)
        {
            this.name = name;
            this.cover = cover;
            this.page = page;
        }

        // A route can be pushed only once, so each read makes a new one.
        public Route route
        {
            get { return new MaterialPageRoute(builder: context => page()); }
        }
    }

    /// <summary>
    /// The pages of the main menu and the parent section.
    /// </summary>
    public static class Routers
    {
        public static readonly Page _page_listen = new Page("听故事", "ic_listen", () => new AudioPage.AudioList());
        public static readonly Page _page_pbook = new Page("绘本", "ic_pbook", () => new PictureBook.PBook());
        public static readonly Page _page_mine = new Page("我的", "ic_mine", () => new PageMine.Mine());
        public static readonly Page _page_parent = new Page("家长", "ic_log", () => new PageParent.ParentPage());
    }
}
