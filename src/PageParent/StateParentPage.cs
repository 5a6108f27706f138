/*
 * Shows a parent-facing page with a login card beside a three-tab panel. initState subscribes to
 * LogTool's success and failure events and then asks it to check the login state. The handlers set
 * or clear user through setState, and build reads user to choose the avatar, the name and the
 * button under them. That button either opens the login dialog or moves the shared TabController
 * to the member tab. The same controller drives both the TabBar and the TabBarView, so the
 * selected label and the shown page stay in step.
 */
using System.Collections.Generic;
using Common;
using Log;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.rendering;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.widgets;
using UnityEngine;
using Color = Unity.UIWidgets.ui.Color;

namespace PageParent
{
    /// <summary>
    /// Mixing in TickerProviderStateMixin lets this state pass itself as the ticker provider for
    /// the TabController created in initState.
    /// </summary>
    class StateParentPage : TickerProviderStateMixin<ParentPage>
    {
        /// <summary>
        /// A null user means not logged in; build, _getCover and _getLogStatus all branch on it.
        /// </summary>
        Bean.User user;
        /// <summary>
        /// Label order must match getTabPages and the length 3 given to both controllers, because
        /// the tabs and pages are paired by index.
        /// </summary>
        List<string> tabs = new List<string>() {"功能设置", "会员中心","家长控制" };
        /// <summary>
        /// Created once per state and reused by every build, while the other two tab pages are new
        /// instances on each build.
        /// </summary>
        PageFuns _pageFuns = new PageFuns();
        /// <summary>
        /// One controller is handed to both the TabBar and the TabBarView, so tapping a label,
        /// swiping a page and the animateTo call in _getLogStatus all move the same index.
        /// </summary>
        TabController _tabController;

        public override void initState()
        {
            base.initState();
            // Starts on index 0 with length 3, and passes this state as the ticker provider for
            // the tab animation.
            _tabController = new TabController(0, 3, this);
            LogTool._getInstance()._logSucess += this._logSucess;
            // Both handlers are attached before the state check below, so any result that check
            // reports finds them in place.
            LogTool._getInstance()._logFailed += this._logFailed;
            LogTool._getInstance()._checkLogState();
        }

        public override void dispose()
        {
            // The controller is disposed first, while the state and its ticker are still alive,
            // and base.dispose runs after it.
            _tabController.dispose();
            base.dispose();
            // Detaching the handlers stops LogTool from calling setState on a state that has been
            // disposed.
            LogTool._getInstance()._logSucess -= this._logSucess;
            LogTool._getInstance()._logFailed -= this._logFailed;
        }
        
        /// <summary>
        /// Replaces any previous user with a fresh one that holds only the reported name and cover.
        /// </summary>
        void _logSucess(string name, string cover)
        {
            // setState runs inside the window scope taken from the context, which ties the update
            // to this page's window even though the event is raised from LogTool.
            using (WindowProvider.of(context).getScope())
            {
                this.setState(() =>
                {
                    this.user = new Bean.User();
                    this.user.name = name;
                    this.user.cover = cover;
                });
            }
        }

        /// <summary>
        /// Any login failure clears the user, which returns the card to its logged-out look; the
        /// data string is not read.
        /// </summary>
        void _logFailed(string data)
        {
            using (WindowProvider.of(context).getScope())
            {
                this.setState(() =>
                {
                    this.user = null;
                });
            }
        }
        
        /// <summary>
        /// Opens LogDialog through DialogUtils with this page's context.
        /// </summary>
        void log()
        {
            DialogUtils.showDialog(context, true, (context1) =>
            {
                return new LogDialog();
            });
        }
        
        /// <summary>
        /// The cover is loaded from the network and clipped to a circle only when it is non-null
        /// and non-empty; a null user, a null cover or "" all fall back to the default asset.
        /// </summary>
        Widget _getCover()
        {
            if (user != null && user.cover != null && user.cover.Length > 0)
            {
                return new ClipOval(
                    child: Image.network(user.cover)
                );
            }
            else
            {
                return Image.asset("ic_log_default_cover");
            }
        }

        /// <summary>
        /// Both branches draw a 90 by 26 pill whose corner radius of 13 is half its height, so the
        /// ends are fully round; only the colours, the label and the tap action differ.
        /// </summary>
        Widget _getLogStatus()
        {
            if (user == null)
            {
                return new GestureDetector(
                    child: new Container(
                        width: 90,
                        height: 26,
                        alignment: Alignment.center,
                        decoration: new BoxDecoration(
                            color: Common.CColor.a15,
                            border: Border.all(Common.CColor.a2),
                            borderRadius: BorderRadius.all(13)
                        ),
                        child: new Text("点击登陆",
                            style: new TextStyle(
                                fontSize: 14,
                                color: Common.CColor.a2,
                                decoration: TextDecoration.none
                            )
                        )
                    ),
                    onTap: () =>
                    {
                        // Logged-out tap: opens the login dialog, and a later success event then
                        // fills user and rebuilds this card.
                        log();
                    }
                );
            }
            else
            {
                return new GestureDetector(
                    child: new Container(
                        width: 90,
                        height: 26,
                        alignment: Alignment.center,
                        decoration: new BoxDecoration(
                            color: Common.CColor.a17,
                            border: Border.all(Common.CColor.a17),
                            borderRadius: BorderRadius.all(13)
                        ),
                        child: new Text("会员中心",
                            style: new TextStyle(
                                fontSize: 14,
                                color: Common.CColor.a18,
                                decoration: TextDecoration.none
                            )
                        )
                    ),
                    onTap: () =>
                    {
                        // Logged-in tap: animates to index 1, the second tab, which getTabPages
                        // fills with PageMember.
                        _tabController.animateTo(1);
                    }
                );
            }
        }

        /// <summary>
        /// Lays out a back arrow above a row holding a 154-wide user card and a 436-wide tab panel,
        /// both 273 high.
        /// </summary>
        public override Widget build(BuildContext context)
        {
            return new Container(
                decoration: new BoxDecoration(
                    color: Common.CColor.a8
                ),
                child: new Column(
                    crossAxisAlignment: CrossAxisAlignment.start,
                    children: new List<Widget>
                    {
                        new Container(
                            width: 24,
                            height: 24,
                            margin: EdgeInsets.only(24, 24, 0, 14),
                            child: new GestureDetector(
                                child: Image.asset("ic_arrow_gray"),
                                onTap: ()=>
                                {
                                    // The back arrow pops the current route off the navigator.
                                    Navigator.of(context).pop();
                                }
                            )
                        ),
                        new Row(
                            children:new List<Widget>
                            {
                                new Container(
                                    width: 154,
                                    height: 273,
                                    margin: EdgeInsets.only(34, 0, 18, 0),
                                    decoration: new BoxDecoration(
                                        color: Common.CColor.a9,
                                        borderRadius:BorderRadius.all(8)
                                    ),
                                    child:new Column(
                                        mainAxisAlignment: MainAxisAlignment.spaceAround,
                                        crossAxisAlignment: CrossAxisAlignment.center,
                                        children: new List<Widget>
                                        {
                                            new Column(
                                                mainAxisAlignment: MainAxisAlignment.center,
                                                crossAxisAlignment: CrossAxisAlignment.center,
                                                children: new List<Widget>
                                                {
                                                    new Container(
                                                        width: 52,
                                                        height: 52,
                                                        margin: EdgeInsets.only(0,0,0,12),
                                                        child:_getCover()
                                                    ),
                                                    new Text(user==null?"会员名称":user.name,
                                                        style: new TextStyle(true, CColor.a4, fontSize: 12,
                                                            decoration: TextDecoration.none)
                                                    )
                                                }
                                            ),
                                            _getLogStatus()
                                        }
                                    )
                                ),
                                new Container(
                                    width: 436,
                                    height: 273,
                                    padding: EdgeInsets.all(16),
                                    alignment: Alignment.center,
                                    decoration: new BoxDecoration(
                                        color: Common.CColor.a9,
                                        borderRadius: BorderRadius.all(8)
                                    ),
                                    margin: EdgeInsets.only(0, 0, 18, 0),
                                    child:getContents()
                                )
                            }
                        )
                    }
                )
            );
        }
        
        /// <summary>
        /// A DefaultTabController of length 3 wraps the Scaffold, but the TabBar and TabBarView are
        /// each given _tabController directly, so they follow that controller.
        /// </summary>
        Widget getContents()
        {
            return new DefaultTabController(
                length: 3,
                child: new Scaffold(
                    appBar: new PreferredSize(
                        child: createTabBars(),
                        preferredSize: new Size(420, 40)
                    ),
                    body: new TabBarView(
                        children: getTabPages(),
                        controller: this._tabController
                    )
                )
            );
        }

        /// <summary>
        /// Builds one centred 36-high label per entry in tabs, with 20 units of margin on each
        /// side.
        /// </summary>
        TabBar createTabBars()
        {
            List<Widget> children = new List<Widget>();
            foreach (var item in this.tabs)
            {
                children.Add(
                    new Container(
                        height: 36,
                        margin: EdgeInsets.only(20, 0, 20, 0),
                        child: new Center(
                            child:new Text(item,
                                style:new TextStyle(true,
                                    CColor.a3,
                                    fontSize: 13,
                                    decoration: TextDecoration.none
                                )
                            )
                        )
                    )
                );
            }

            // isScrollable lets the labels keep their own widths instead of splitting the 420-wide
            // bar evenly; selected labels take the a5 colour with a 2-high indicator, and the rest
            // take a6.
            return new TabBar(
                tabs: children,
                controller: this._tabController,
                isScrollable: true,
                indicatorColor: CColor.a5,
                indicatorWeight: 2,
                labelColor: CColor.a5,
                labelStyle: new TextStyle(true, fontSize: 13,
                    decoration: TextDecoration.none),
                unselectedLabelColor: CColor.a6
            );
        }

        /// <summary>
        /// Pages are returned in the same order as the labels in tabs, so index 0 is _pageFuns, 1
        /// is PageMember and 2 is PageParent.
        /// </summary>
        List<Widget> getTabPages()
        {
            List<Widget> tabPages = new List<Widget>();
            // The stored _pageFuns instance is reused here rather than created anew on each call.
            tabPages.Add(this._pageFuns);
            tabPages.Add(new PageMember());
            tabPages.Add(new PageParent());
            return tabPages;
        }
    }
}
