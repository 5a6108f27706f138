/*
 * Shows a tabbed audio listing that is fetched from the network. initState starts getDatas, and
 * its completion callback hands the parsed tab list to updateContents, which stores it through
 * setState. Until that happens, datas stays null and build shows a loading text. Afterwards, build
 * makes one tab label and one AudioListPage for each PageData entry, in list order. Both views lay
 * an AudioFloatBtn over the bottom right corner.
 */
using Common;
using System.Collections.Generic;
using Bean;
using Newtonsoft.Json;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine.Networking;
using Text = Unity.UIWidgets.widgets.Text;
using Image = Unity.UIWidgets.widgets.Image;

namespace AudioPage
{
    internal class StateAudioList : State<AudioList>
    {
        /// <summary>
        /// Null is the loading signal for build, and only updateContents replaces it.
        /// </summary>
        private List<PageData> datas;//tab数据

        public override void initState()
        {
            base.initState();
            // The request is sent once for each state instance and its result arrives later, so
            // the first build always runs with datas still null.
            getDatas();
        } 

        public override Widget build(BuildContext context)
        {
            // The loading view also stays in place for good if the response status is anything
            // other than 200, because no other path sets datas.
            if (datas == null)
            {
                // The float button appears in this loading branch as well, so it shows whether or
                // not the data has arrived.
                return new Stack(
                    alignment: Alignment.bottomRight,
                    fit: StackFit.loose,
                    overflow: Overflow.clip,
                    children: new List<Widget>()
                    {
                        new Container(
                            color: Color.white,
                            child: new Center(
                                child: new Text("加载中...",
                                style: new TextStyle(
                                    inherit: true,
                                    fontSize: 16,
                                    color: CColor.a2)))),
                        new AudioFloatBtn(),
                    }
                );
            }
            // The tab controller length and the tab and page lists all come from the same datas
            // list, so their counts match. With three entries, length is 3 and the first tab
            // starts selected.
            return new Stack(
                alignment: Alignment.bottomRight,
                fit: StackFit.loose,
                overflow: Overflow.clip,
                children: new List<Widget>()
                {
                    new DefaultTabController(
                        length: datas.Count,
                        initialIndex: 0,
                        child: new Scaffold(
                            appBar: new PreferredSize(
                                preferredSize: new Size(1920, 42.0f),
                                child: new Row(
                                    mainAxisAlignment: MainAxisAlignment.spaceBetween,
                                    children: new List<Widget>()
                                    {
                                        new Row(
                                            mainAxisAlignment: MainAxisAlignment.start,
                                            children: new List<Widget>()
                                            {
                                                new GestureDetector(
                                                    onTap: () =>
                                                    {
                                                        // Leaves this screen by popping the current route
                                                        // from the nearest navigator.
                                                        Navigator.of(context).pop();
                                                    },
                                                    child: new Container(
                                                        margin: EdgeInsets.only(16f,0f,8f,0f), //同css的写法"padding: 0 8px 0 16px"
                                                        child: Image.asset("ic_arrow_gray",
                                                            width: 24f,
                                                            height: 24f
                                                        )
                                                    )
                                                ),
                                                new Text("听听",
                                                    style: new TextStyle(
                                                        inherit: true,
                                                        fontSize: 14f,
                                                        color: CColor.a4)
                                                    )
                                            }),
                                        new Container(
                                            margin: EdgeInsets.only(24.0f, 8.0f, 24.0f, 8.0f),
                                            child: createTabBar(datas)
                                            ),
                                        new Text("",
                                            style: new TextStyle(
                                                inherit: true)
                                            )
                                    }
                                )
                            ),
                            body: new TabBarView(
                                children: createPages(datas)
                                )
                        )
                    ),
                    new AudioFloatBtn()
                }
            );
        }


        /// <summary>
        /// Builds one 36-high label from each entry's zh_name, in list order. The bar is
        /// scrollable, so the labels may be wider than the screen. The selected label uses a5 and
        /// the others use a6.
        /// </summary>
        private TabBar createTabBar(List<PageData> datas)
        {
            List<Widget> tabs = new List<Widget>();
            foreach (PageData data in datas)
            {
                tabs.Add(new Container(
                    height: 36.0f,
                    margin: EdgeInsets.only(8f, 0f, 8f, 0f),
                    child: new Center(
                        child: new Text(data.zh_name,
                            style: new TextStyle(
                                inherit:  true,
                                fontSize: 15f,
                                color: CColor.a3))
                        )
                ));
            }

            return new TabBar(
                tabs: tabs,
                isScrollable: true,
                indicatorColor: CColor.a5,
                indicatorWeight: 2f,
                labelColor: CColor.a5,
                labelStyle: new TextStyle(
                    inherit: true,
                    fontSize: 15f),
                unselectedLabelColor: CColor.a6
                );
            }
        
        /// <summary>
        /// The pages are built in the same order as the tab labels, so tab i shows the
        /// AudioListPage made from datas[i].data. An empty datas list gives zero tabs and zero
        /// pages.
        /// </summary>
        private List<Widget> createPages(List<PageData> datas)
        {
            List<Widget> pages = new List<Widget>();
            foreach (PageData data in datas)
            {
                pages.Add(new AudioListPage(data.data));
            }
            return pages;
        }

        private void updateContents(List<PageData> datas)//更新tab
        {
            // The callback runs from a web request completion rather than inside the widget
            // framework, so the update is wrapped in the window scope before setState; a screen
            // already left takes nothing.
            if (!mounted) return;
            using (WindowProvider.of(context).getScope()) 
            {
                // Assigning inside setState schedules a rebuild, which switches build from the
                // loading view to the tab layout.
                this.setState(() => { this.datas = datas; });
            }
        }

        private void getDatas()//获取数据
        {
            UnityWebRequest request = UnityWebRequest.Get(BaseIP.LISTEN);
            request.SendWebRequest().completed += (operation) =>
            {
                // Any status other than 200 skips parsing entirely, and the screen keeps showing
                // the loading text.
                if (request.responseCode == 200)
                {
                    // The raw response bytes are decoded as UTF-8 and passed through
                    // Utils._decrypt. The resulting JSON is deserialized into a DataParser, whose
                    // data list becomes the tabs.
                    DataParser datas = JsonConvert.DeserializeObject<DataParser>(Utils._decrypt(System.Text.Encoding.UTF8.GetString(request.downloadHandler.data)));
                    updateContents(datas.data);
                }
                // The request is disposed after the status has been checked, whatever that status
                // was, which frees the request's native resources.
                request.Dispose();
            };
        }
    }
}
