/*
 * Shows a picture-book shelf: a web request fetches the book list, the response text is passed
 * through Utils._decrypt and deserialized, and a tabbed screen is built from the result. Until a
 * fetch succeeds, datas stays null and the screen shows an empty tab bar with no pages. After a
 * successful fetch, setState stores the list and triggers a rebuild. CreateTabs and CreatePages
 * both walk the same list, so every book gets exactly one tab and one page, each page keyed by the
 * book's id.
 */
using System.Collections.Generic;
using AudioPage;
using Bean;
using Common;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Unity.UIWidgets.engine;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using Color = Unity.UIWidgets.ui.Color;
using Debug = UnityEngine.Debug;
using Image = Unity.UIWidgets.widgets.Image;
using TextStyle = Unity.UIWidgets.painting.TextStyle;

namespace PictureBook
{
    /// <summary>
    /// Stateful screen whose state owns the book list and starts loading it.
    /// </summary>
    public class PBook : StatefulWidget
    {
        public override State createState()
        {
            return new _StatePBook();
        }
    }

    class _StatePBook : State<PBook>
    {
        string _msg = "数据加载中...";

        /// <summary>
        /// Null until a non-empty list arrives. The tab count, tab labels and pages all come from
        /// this one list, so they stay equal in number.
        /// </summary>
        List<Book> datas;

        public override void initState()
        {
            base.initState();
            // The fetch is started once, when the state is created. The first build therefore sees
            // datas as null and gets a tab length of 0.
            getDatas();
        }

        public override Widget build(BuildContext context)
        {
            // Stack aligned bottomRight puts AudioFloatBtn over the scaffold's bottom-right
            // corner. DefaultTabController's length must equal the number of tabs and pages, so it
            // is read from datas too: 3 books give length 3, 3 tabs and 3 pages.
            return new Stack(
                alignment: Alignment.bottomRight,
                fit: StackFit.loose,
                overflow: Overflow.clip,
                children: new List<Widget>
                {
                    new DefaultTabController(
                        length: datas == null ? 0 : datas.Count,
                        initialIndex: 0,
                        child: new Scaffold(
                            appBar: new PreferredSize(child:
                            new Row(
                                mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                children: new List<Widget>
                                {
                                    new Row(
                                        mainAxisAlignment: MainAxisAlignment.start,
                                        children: new List<Widget>
                                        {
                                            new GestureDetector(
                                                child: new Container(
                                                    child: Image.asset("ic_arrow_gray",
                                                        width: 24, height: 24),
                                                    margin: EdgeInsets.only(16, 0, 8, 0)
                                                ),
                                                onTap: () => Navigator.of(context).pop()
                                            ),
                                            new Text("绘本",
                                                style: new TextStyle(fontSize: 14, color: CColor.a4, inherit: true, decoration: TextDecoration.none))
                                        }
                                    ),
                                    new Container(
                                        child: CreateTabs(),
                                        margin: EdgeInsets.only(24, 8, 24, 8)),
                                    new Text("", style: new TextStyle(inherit: true, decoration: TextDecoration.none))
                                }
                            ), preferredSize: new Size(1920, 42)),
                            body: new TabBarView(children: CreatePages()))),
                    new AudioFloatBtn()
                }
            );
        }

        Widget CreateTabs()
        {
            // While loading, an empty centered text stands in for the TabBar.
            if (datas == null)
            {
                return new Center(child: new Text("", style: new TextStyle(fontSize: 14, color: CColor.a2, inherit: true, decoration: TextDecoration.none)));
            }

            var tabs = new List<Widget>();
            for (var i = 0; i < datas.Count; i++)
            {
                tabs.Add(new Container(
                        child: new Center(child:
                            new Text(datas[i].name, style: new TextStyle(fontSize: 15, color: CColor.a3, inherit: true, decoration: TextDecoration.none))
                        ),
                        height: 36,
                        margin: EdgeInsets.only(8, 0, 8, 0)
                    )
                );
            }

            // Scrollable, so many or long book names scroll sideways instead of being squeezed
            // into the app bar width.
            return new TabBar(tabs: tabs,
                isScrollable: true,
                labelColor: CColor.a5,
                indicatorWeight: 2f,
                indicatorSize: null,
                unselectedLabelColor: CColor.a6,
                labelStyle: new TextStyle(fontSize: 15, inherit: true),
                indicatorColor: CColor.a5
            );
        }
        
        List<Widget> CreatePages()
        {
            var pages = new List<Widget>();
            // Returns no pages while loading, matching the tab length of 0.
            if (datas == null)
            {
                return pages;
            }

            for (var i = 0; i < datas.Count; i++)
            {
                // Each page receives only the book's id.
                pages.Add(new PBPageItem(datas[i].id));
            }

            return pages;
        }

        /// <summary>
        /// Runs asynchronously; the completion callback does all the work, after build has already
        /// run once.
        /// </summary>
        void getDatas()
        {
            UnityWebRequest request = UnityWebRequest.Get(Common.BaseIP.PBOOK);
            request.SendWebRequest().completed += operation =>
            {
                // The user may have left the shelf before the response arrived; the request is released
                // on every path.
                if (!mounted)
                {
                    request.Dispose();
                    return;
                }
                // Any status other than 200 leaves datas null, so the screen stays empty and no
                // retry is made.
                if (request.responseCode == 200)
                {
                    string datajson = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                    // The body is decrypted before JSON deserialization.
                    datajson = Utils._decrypt(datajson);
                    PBooks _pbook = JsonConvert.DeserializeObject<PBooks>(datajson);

                    // A null result, null data or an empty list is ignored, so datas never becomes
                    // an empty list.
                    if (_pbook != null && _pbook.data != null && _pbook.data.Count > 0)
                    {
                        // The completion callback arrives outside the widget framework's window
                        // scope, so the scope is entered before setState schedules the rebuild.
                        using (WindowProvider.of(context).getScope())
                        {
                            setState(() => { datas = _pbook.data; });
                        }
                    }
                }
                // Releases the request after a success and after each ignored response.
                request.Dispose();
            };
        }
    }

    /// <summary>
    /// Page widget for one book, carrying the id that CreatePages passes in.
    /// </summary>
    public class PBPageItem : StatefulWidget
    {
        public string _id;

        public PBPageItem(string id)
        {
            _id = id;
        }

        public override State createState()
        {
            return new _StatePBPageItem();
        }
    }
}
